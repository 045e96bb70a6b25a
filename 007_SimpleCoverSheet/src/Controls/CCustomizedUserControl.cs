using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.Serialization;
using SimpleCoversheet.Controls.Localization;
using SimpleCoversheet.Controls.Utils;
using SimpleCoversheet.Controls.PropertyDescriptors;
using SimpleCoversheet.Controls.TypeConverters;

namespace SimpleCoversheet.Controls
{
    /// <summary>
    /// The base class for all controls, that can be accessed by measure units.
    /// </summary>
    [Serializable]
    public class CCustomizedUserControl : UserControl, INotifyPropertyChanged, ISerializable, ICustomTypeDescriptor, IMeasureUnitsDependant, INameableComponent
    {
        #region constants
        /// <summary>
        /// Default <see cref="M:AutoSize"/> value.
        /// </summary>
        private const bool DEFAULT_AUTOSIZE = true;
        /// <summary>
        /// Default string representation of minimum size value.
        /// </summary>
        private const string SIZEF_DEFAULT_MINIMUMSIZE = "0,0";
        /// <summary>
        /// Default string representation of maximum size value.
        /// </summary>
        private const string SIZEF_DEFAULT_MAXIMUMSIZE = "0,0";
        #endregion
        #region fields
        private bool m_bAutoSize = DEFAULT_AUTOSIZE;
        private GraphicsUnit m_guMeasureUnits = GraphicsUnit.Millimeter;
        /// <summary>
        /// Decimals kept when rounding float values. 1 matches the default millimetres.
        /// </summary>
        private int m_iPrecesion = 1;
        /// <summary>
        /// Parsed with the invariant culture, so the comma separator is read the same on every
        /// system. "0,0" gives an empty size, which sets no limit.
        /// </summary>
        private SizeF m_szfMaxSize = (SizeF)TypeDescriptor.GetConverter(typeof(SizeF)).ConvertFromInvariantString(SIZEF_DEFAULT_MAXIMUMSIZE);
        private SizeF m_szfMinSize = (SizeF)TypeDescriptor.GetConverter(typeof(SizeF)).ConvertFromInvariantString(SIZEF_DEFAULT_MINIMUMSIZE);

        /// <summary>
        /// Captured once in the constructor. Later DPI changes are not picked up.
        /// </summary>
        private float m_fDpiX;
        private float m_fDpiY;
        private PointF m_ptfLocation;
        private PropertyDescriptorCollection m_pclPropertiesCollection;
        private SizeF m_szfSize;
        private IComponentChangeService m_svcComponetChangeService;
        private bool m_bResizing = false;
        private bool m_bChangingLocation = false;
        private bool m_bLayoutAllowed = true;
        private IContainer components;
        #endregion
        #region data binding fields
        private bool m_bDataSourceChanging;
        private object m_oDataSource;
        private bool m_bFontChanging;
        private bool m_bChangingConnection;
        private bool m_bDataSourceInitialized;
        private bool m_bInitializationBinded;
        private BindingMemberInfo m_bmiDisplayMember;
        private CurrencyManager m_cmBindingManager;

        private PropertyDescriptorCollection m_propsCollection;
        #endregion
        #region events
        /// <summary>
        /// Occurs when <see cref="M:DataSource"/> is about to change.
        /// </summary>
        public event EventHandler DataSourceChanging;

        /// <summary>
        /// Occurs when <see cref="M:DataSource"/> has changed.
        /// </summary>
        public event EventHandler DataSourceChanged;

        /// <summary>
        /// Occurs when <see cref="M:System.ComponentModel.Component.Site"/> is about to change.
        /// </summary>
        public event EventHandler DesignModeChanging;

        /// <summary>
        /// Occurs when <see cref="M:System.ComponentModel.Component.Site"/> has changed.
        /// </summary>
        public event EventHandler DesignModeChanged;
        #endregion
        #region properties
        /// <summary>
        /// Indicates whether <see cref="M:DataSource"/> is currently changing.
        /// </summary>
        [XmlIgnore]
        protected bool ChangingDataSource
        {
            get { return m_bDataSourceChanging; }
        }
        /// <summary>
        /// Gets a value indicating whether the control and all its parent controls are displayed.
        /// </summary>
        [Browsable(false)]
        public new bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
            }
        }
        /// <summary>
        /// Gets or sets the auto size mode.
        /// </summary>
        /// <exception cref="T:System.InvalidEnumArgumentException">
        /// The value assigned is not one of the <see cref="T:AutoSizeMode"/> values.
        /// </exception>
        [TypeConverter(typeof(EnumTypeConverter))]
        public new AutoSizeMode AutoSizeMode
        {
            get { return base.AutoSizeMode; }
            set
            {
                if (base.AutoSizeMode != value)
                {
                    base.AutoSizeMode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AutoSizeMode"));
                }
            }
        }

        /// <summary>
        /// Indicates whether layout operations are allowed.
        /// </summary>
        /// <returns></returns>
        protected bool LayoutAllowed
        {
            get { return m_bLayoutAllowed; }
        }
        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        [TypeConverter(typeof(ColorTypeConverter))]
        [Editor(typeof(ColorUITypeEditor), typeof(UITypeEditor))]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("BackColor"));
                }
            }
        }
        /// <summary>
        /// Indicates the border style for the control.
        /// </summary>
        /// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">The value
        /// assigned is not one of the <see cref="T:BorderStyle"/> values.</exception>
        [TypeConverter(typeof(EnumTypeConverter))]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set
            {
                if (base.BorderStyle != value)
                {
                    base.BorderStyle = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("BorderStyle"));
                }
            }
        }
        /// <summary>
        /// Gets or sets the font of the text displayed by the control.
        /// </summary>
        [TypeConverter(typeof(FontTypeConverter))]
        public new Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // A null value never equals the current font, so null reaches base.Font, which
                // resets it to the inherited font.
                if (!(base.Font.Equals(value)))
                {
                    // Blocks ScaleControl while the base font changes. The flag is cleared in
                    // finally, so a failing font assignment cannot leave scaling disabled.
                    m_bFontChanging = true;
                    try
                    {
                        base.Font = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                    }
                    finally
                    {
                        m_bFontChanging = false;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        [TypeConverter(typeof(ColorTypeConverter))]
        [Editor(typeof(ColorUITypeEditor), typeof(UITypeEditor))]
        public new Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                if (base.ForeColor != value)
                {
                    base.ForeColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ForeColor"));
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control is resized to fit its contents.
        /// </summary>
        [Category("Layout")]
        [Browsable(true)]
        [DefaultValue(DEFAULT_AUTOSIZE)]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set
            {
                // While AutoSize is true, the SizeF setter does not write pixel sizes. The default
                // true is also applied in the constructor.
                if (base.AutoSize != value)
                {
                    base.AutoSize = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AutoSize"));
                }
            }
        }
        /// <summary>
        /// Gets or sets the size of control in float measure units.
        /// </summary>
        [Category("Layout")]
        [Browsable(true)]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [TypeConverter(typeof(SizeFTypeConverter))]
        public SizeF SizeF
        {
            get { return m_szfSize; }
            set
            {
                // The check compares the input before rounding. A value that differs only below
                // the precision still passes, is stored rounded, and the events below are raised.
                if (m_szfSize != value)
                {
                    // Rounded to m_iPrecesion decimals. With precision 1, a width of 50.04 mm is
                    // kept as 50.0.
                    m_szfSize = new SizeF((float)Math.Round(value.Width, m_iPrecesion), (float)Math.Round(value.Height, m_iPrecesion));

                    // With AutoSize on, the control sizes itself and the float size only follows
                    // the pixel size. While m_bResizing is set, the value came from OnResize, and
                    // writing it back would loop.
                    if (!this.AutoSize && !m_bResizing)
                    {
                        // Writing base.Size raises OnResize, which calls this setter again. The
                        // flag makes that inner call skip this block.
                        m_bResizing = true;
                        try
                        {
                            // Each axis uses its own DPI. Pixels are whole numbers, so a converted
                            // width of 94.49 becomes 94.
                            base.Size = new Size((int)Math.Round(ConvertX(m_guMeasureUnits, GraphicsUnit.Pixel, m_szfSize.Width), 0),
                                (int)Math.Round(ConvertY(m_guMeasureUnits, GraphicsUnit.Pixel, m_szfSize.Height), 0));
                        }
                        finally
                        {
                            m_bResizing = false;
                        }
                    }

                    // Raised for every accepted change, including those coming from OnResize, so
                    // derived classes also see resizes that started in pixels.
                    OnSizeFChanged(EventArgs.Empty);
                    PropertyChangedEventArgs e = new PropertyChangedEventArgs("SizeF");
                    OnPropertyChanged(e);
                }
            }
        }
        /// <summary>
        /// Gets or sets the size of control in pixels.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new virtual Size Size
        {
            get { return base.Size; }
            set
            {
                base.Size = value;
            }
        }
        /// <summary>
        /// Gets or sets the location of upper left corner of control in float measure units.
        /// </summary>
        [Category("Layout")]
        [Browsable(true)]
        [TypeConverter(typeof(CPointFConverter))]
        public PointF Position
        {
            get 
            { 
                return m_ptfLocation; 
            }
            set
            {
                if (m_ptfLocation != value)
                {
                    // Rounded to 2 decimals for inches, 0 for pixels and 1 otherwise. So 10.456 mm
                    // is kept as 10.5, and 1.234 in as 1.23.
                    m_ptfLocation = new PointF((float)Math.Round(value.X, m_iPrecesion), (float)Math.Round(value.Y, m_iPrecesion));
                    // Raised before the pixel location is updated, so handlers see the new
                    // Position while Location still holds the old pixels.
                    OnPropertyChanged(new PropertyChangedEventArgs("Position"));
                    // Skipped when the call comes from OnLocationChanged, which already holds the
                    // matching pixel location.
                    if (!m_bChangingLocation)
                    {
                        try
                        {
                            m_bChangingLocation = true;
                            // A converted 37.8 becomes 38 pixels. Position itself keeps the
                            // rounded float value.
                            this.Location = new Point((int)Math.Round(ConvertX(m_guMeasureUnits, GraphicsUnit.Pixel, m_ptfLocation.X), 0),
                                (int)Math.Round(ConvertY(m_guMeasureUnits, GraphicsUnit.Pixel, m_ptfLocation.Y), 0));
                            OnLocationFChanged(EventArgs.Empty);
                        }
                        finally
                        {
                            m_bChangingLocation = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum size of control in float measure units.
        /// </summary>
        [Category("Layout")]
        [Browsable(true)]
        [DefaultValue(typeof(SizeF), SIZEF_DEFAULT_MAXIMUMSIZE)]
        [TypeConverter(typeof(SizeFTypeConverter))]
        public SizeF MaximumSizeF
        {
            get { return m_szfMaxSize; }
            set
            {
                    if (m_szfMaxSize != value)
                    {
                        // The args are built before the field changes. OldValue is therefore the
                        // previous size and NewValue the input before rounding. The descriptor is
                        // the pixel MaximumSize property, so the PropertyChanged raised from
                        // OnComponentChanged carries "MaximumSize", not "MaximumSizeF".
                        ComponentChangedEventArgs e = new ComponentChangedEventArgs(this, GetPropertyDescriptor("MaximumSize"), m_szfMaxSize, value);
                        m_szfMaxSize = new SizeF((float)Math.Round(value.Width, m_iPrecesion), (float)Math.Round(value.Height, m_iPrecesion));
                        // An axis of zero stays zero in pixels, which WinForms treats as no limit
                        // on that axis. The default "0,0" therefore leaves the size unlimited.
                        this.MaximumSize = new Size((int)Math.Round(ConvertX(m_guMeasureUnits, GraphicsUnit.Pixel, m_szfMaxSize.Width), 0),
                            (int)Math.Round(ConvertY(m_guMeasureUnits, GraphicsUnit.Pixel, m_szfMaxSize.Height), 0));
                        OnMaxSizeFChanged();
                        OnComponentChanged(e);
                    }
            }
        }

        /// <summary>
        /// Gets or sets the maximum size of control in pixels.
        /// <remarks>We hide this property, because it is useless when <see cref="MaximumSizeF"/>
        /// is defined.</remarks>
        /// </summary>
        [Browsable(false)]
        public override Size MaximumSize
        {
            get { return base.MaximumSize; }
            set
            {
                base.MaximumSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the minimum size of control in float measure units.
        /// </summary>
        [Category("Layout")]
        [Browsable(true)]
        [DefaultValue(typeof(SizeF), SIZEF_DEFAULT_MINIMUMSIZE)]
        [TypeConverter(typeof(SizeFTypeConverter))]
        public SizeF MinimumSizeF
        {
            get { return m_szfMinSize; }
            set
            {
                    if (m_szfMinSize != value)
                    {
                        // As for MaximumSizeF: OldValue is the previous size, NewValue the raw
                        // input, and the member name reported is "MinimumSize".
                        ComponentChangedEventArgs e = new ComponentChangedEventArgs(this, GetPropertyDescriptor("MinimumSize"), m_szfMinSize, value);
                        m_szfMinSize = new SizeF((float)Math.Round(value.Width, m_iPrecesion), (float)Math.Round(value.Height, m_iPrecesion));
                        this.MinimumSize = new Size((int)Math.Round(ConvertX(m_guMeasureUnits, GraphicsUnit.Pixel, value.Width), 0),
                            (int)Math.Round(ConvertY(m_guMeasureUnits, GraphicsUnit.Pixel, value.Height), 0));
                        OnMinSizeFChanged();
                        OnComponentChanged(e);
                    }
                
            }
        }
        /// <summary>
        /// Gets or sets the minimum size of control in pixels.
        /// <remarks>We hide this property, because it is useless when <see cref="MinimumSizeF"/>
        /// is defined.</remarks>
        /// </summary>
        [Browsable(false)]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set
            {
                base.MinimumSize = value;
            }
        }

        /// <summary>
        /// Gets an interface to service supporting the event notifications for changes of the component's property values
        /// and also designer rehydration.
        /// </summary>
        [XmlIgnore]
        private IComponentChangeService ComponentChangeService
        {
            get
            {
                // Cached only once found. While no site provides the service, every call asks
                // GetService again.
                if (m_svcComponetChangeService == null)
                {
                    m_svcComponetChangeService = this.GetService(typeof(IComponentChangeService))
                        as IComponentChangeService;
                }

                return m_svcComponetChangeService;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.ComponentModel.ISite"/> for <see cref="T:System.ComponentModel.Component"/>.
        /// </summary>
        [XmlIgnore]
        public override ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                if (base.Site != value)
                {
                    // Changing is raised while the old site is still set. Changed is raised after
                    // the new site and its name are in place.
                    OnDesignModeChanging();
                    base.Site = value;
                    // A null site leaves the current name unchanged.
                    if (value != null)
                    {
                        // The site's name replaces any name given to the control before siting.
                        base.Name = value.Name;
                        OnRename();
                    }
                    OnDesignModeChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the name of the <see cref="T:System.Windows.Forms.Control"/>.
        /// </summary>
        /// <exception cref="T:CNameCreationException">the value assigned is invalid.</exception>
        /// <exception cref="T:ApplicationException">Case of unexpected exception.</exception>
        [Category("Design")]
        [Browsable(true)]
        public string Name
        {
            get { return base.Name; }
            set
            {
                if (base.Name != value)
                {
                    // With a site, the site is renamed first. If the name is rejected, the message
                    // is shown and the method returns, leaving the control's name as it was.
                    if (this.Site != null)
                    {
                        try
                        {
                            this.Site.Name = value;
                        }
                        catch (CNameCreationException ex)
                        {
                            MessageBox.Show(ex.Message, ControlsLocalizer.ApplicationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        catch (Exception ex)
                        {
                            ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex));
                            return;
                        }
                    }
                    else
                    {
                        // Without a site, an empty name is stored as null.
                        if (String.IsNullOrEmpty(value))
                            value = null;
                    }
                    base.Name = value;
                    // OnRename and the line below both raise PropertyChanged with "Name", so
                    // listeners are notified twice unless a derived class overrides OnRename.
                    this.OnRename();
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the data source for the control.
        /// </summary>
        /// <exception cref="T:NotSupportedException">Datasource must implement either IList or IListSource interface, or
        /// must be null.
        /// </exception>
        [DefaultValue(null)]
        [AttributeProvider(typeof(IListSource))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Data")]
        public virtual object DataSource
        {
            get { return m_oDataSource; }
            set
            {
                if (m_oDataSource != value)
                {
                    try
                    {
                        // Set before DataSourceChanging is raised and cleared in finally.
                        // ChangingDataSource is therefore true for those handlers and during
                        // SetDataConnection, even if either throws.
                        m_bDataSourceChanging = true;
                        OnDataSourceChanging(EventArgs.Empty);
                        if (value != null)
                        {
                            // Only lists and list sources are connected. A string is accepted and
                            // stored without a connection. Any other type throws
                            // NotSupportedException before anything is stored.
                            if (value is IList || value is IListSource)
                            {
                                try
                                {
                                    // The current DisplayMember is kept, and SetDataConnection
                                    // throws when that member does not exist on the new source.
                                    SetDataConnection(value, m_bmiDisplayMember, false);
                                }
                                catch
                                {
                                    // A failed connection clears DisplayMember and returns. This
                                    // setter then neither stores the value nor raises
                                    // DataSourceChanged itself.
                                    this.DisplayMember = string.Empty;
                                    return;
                                }
                            }
                            else if (!(value is string))
                            {
                                throw new NotSupportedException("Invalid DataSource type '" + value.GetType().ToString() + "'.");
                            }
                        }
                    }
                    finally
                    {
                        m_bDataSourceChanging = false;
                    }
                    // Also reached for null and for strings, for which SetDataConnection is not
                    // called. DataSourceChanged is raised here whatever SetDataConnection raised
                    // before.
                    m_oDataSource = value;
                    OnDataSourceChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets or sets the property of the data source that will be displayed.
        /// </summary>
        /// <exception cref="T:ArgumentException">Case of expression that is not a path to a property.</exception>
        [DefaultValue("")]
        [Category("Data")]
        [TypeConverter(typeof(DisplayMemberTypeConverter))]
        [Editor(typeof(DisplayMemberUITypeEditor), typeof(UITypeEditor))]
        public virtual string DisplayMember
        {
            get { return m_bmiDisplayMember.BindingMember; }
            set
            {
                if (m_bmiDisplayMember.BindingMember != value)
                {
                    // Built from the new value first. SetDataConnection compares it with the
                    // stored member and stores it itself before binding.
                    BindingMemberInfo temp = new BindingMemberInfo(value);
                    // Any exception is swallowed, so an invalid member does not reach the caller
                    // of this setter.
                    try
                    {
                        SetDataConnection(m_oDataSource, temp, false);
                        m_bmiDisplayMember = temp;
                    }
                    catch
                    { }
                }
            }
        }
        #region new properties
        /// <summary>
        /// Gets or sets a value indicating in which units measure all dimensions,
        /// such as Size, Location, Padding, Margin and any other are specified.
        /// </summary>
        /// <exception cref="T:ArgumentException">Need to select one of valid measure units values.
        /// </exception>
        [Category("Layout")]
        [AmbientValue(typeof(GraphicsUnit), "0")]
        [Browsable(false)]
        [CIncludeIntoSerialization]
        [TypeConverter(typeof(EnumTypeConverter))]
        public GraphicsUnit MeasureUnits
        {
            get 
            {
                // World is the ambient value 0 and means "use the parent's units". The parent's
                // property is read by reflection, so any parent with a MeasureUnits property that
                // casts to GraphicsUnit works. If reading fails, the error is reported and the
                // stored World is returned.
                if (m_guMeasureUnits == GraphicsUnit.World && (this.Parent != null))
                {
                    PropertyInfo pi = this.Parent.GetType().GetProperty("MeasureUnits");
                    if (pi != null)
                    {
                        try
                        {
                            return (GraphicsUnit)pi.GetValue(this.Parent, null);
                        }
                        catch (Exception ex)
                        {
                            ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex));
                        }
                    }
                }

                return m_guMeasureUnits;
            }
            set
            {
                if (m_guMeasureUnits != value)
                {
                    // Only the unit and the rounding precision change. SizeF, Position and the
                    // size limits keep their numbers without conversion, so 25.4 stays 25.4 after
                    // switching from millimetres to inches. No PropertyChanged is raised.
                    m_guMeasureUnits = value;

                    // Sets the decimals used by later rounding. The default branch gives 1, the
                    // same as the initial value for millimetres.
                    switch (m_guMeasureUnits)
                    {
                        case GraphicsUnit.Inch:
                            { m_iPrecesion = 2; break; }
                        case GraphicsUnit.Pixel:
                            { m_iPrecesion = 0; break; }
                        default:
                            { m_iPrecesion = 1; break; }
                    }
                }
            }
        }
        #endregion
        #region hidden props
        /// <summary>
        /// Gets or sets the short name of this control, which is used by accessibility
        /// client applications.
        /// </summary>
        [Category("Accessibility")]
        [Browsable(false)]
        [XmlIgnore]
        public new string AccessibleName 
        { 
            get { return base.AccessibleName; } 
            set
            {
                if (base.AccessibleName != value)
                {
                    base.AccessibleName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AccessibleName"));
                }
            }
        }
        /// <summary>
        /// Gets or sets a description of this control to be used by accessibility
        /// client applications.
        /// </summary>
        [Category("Accessibility")]
        [Browsable(false)]
        [XmlIgnore]
        public new string AccessibleDescription 
        {
            get { return base.AccessibleDescription; }
            set
            {
                if (base.AccessibleDescription != value)
                {
                    base.AccessibleDescription = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AccessibleDescription"));
                }
            }
        }
        /// <summary>
        /// Gets or sets the accessible role of the control, which specifies the type of 
        /// user interface element of the control.
        /// </summary>
        /// <exception cref="T:InvalidEnumArgumentException">The value assigned is not one
        /// of the <see cref="T:AccessibleRole"/> values.</exception>
        [Category("Accessibility")]
        [Browsable(false)]
        [XmlIgnore]
        public new AccessibleRole AccessibleRole 
        { 
            get { return base.AccessibleRole; }
            set { base.AccessibleRole = value; }
        }
        /// <summary>
        /// Gets or sets the cursor that is displayed when the mouse pointer is over the control.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [XmlIgnore]
        public new Cursor Cursor 
        { 
            get { return base.Cursor; }
            set { base.Cursor = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control displays the wait cursor when
        /// the mouse is over the control.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [XmlIgnore]
        public new bool UseWaitCursor 
        { 
            get { return base.UseWaitCursor; }
            set { base.UseWaitCursor = value; }
        }
        /// <summary>
        /// Gets or sets which edge of the parent container a control is right-aligned to.
        /// </summary>
        /// <exception cref="T:InvalidEnumArgumentException">the value assigned is not one of
        /// the <see cref="T:RightToLeft"/> values.</exception>
        [Browsable(false)]
        [XmlIgnore]
        public override RightToLeft RightToLeft
        {
            get { return base.RightToLeft; }
            set { base.RightToLeft = value; }
        }
        /// <summary>
        /// Gets or sets the background image for the control.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [XmlIgnore]
        public new Image BackgroundImage 
        { 
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }
        /// <summary>
        /// Gets or sets the layout of the background image of the control.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [XmlIgnore]
        public new ImageLayout BackgroundImageLayout 
        { 
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control can accept data that the user drags onto it.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new bool AllowDrop 
        { 
            get { return base.AllowDrop; }
            set { base.AllowDrop = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the data in the control is validated.
        /// </summary>
        /// <exception cref="T:InvalidEnumArgumentException">the value assigned is not one of the
        /// <see cref="T:AutoValidate"/> values.</exception>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new AutoValidate AutoValidate 
        { 
            get { return base.AutoValidate; }
            set { base.AutoValidate = value; }
        }
        /// <summary>
        /// Gets or sets the shortcut menu associated with the control.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new ContextMenuStrip ContextMenuStrip 
        { 
            get { return base.ContextMenuStrip; }
            set { base.ContextMenuStrip = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control is enabled.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new bool Enabled 
        { 
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }
        /// <summary>
        /// Gets or sets the Input Method Editor (IME) mode of the control.
        /// </summary>
        /// <exception cref="T:InvalidEnumArgumentException">the value assigned is not one of
        /// the <see cref="T:ImeMode"/> values.</exception>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new ImeMode ImeMode 
        { 
            get { return base.ImeMode; }
            set { base.ImeMode = value; }
        }
        /// <summary>
        /// Gets or sets the tab order of the control within its container.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new int TabIndex 
        { 
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the user can give the focus to this 
        /// <see cref="T:System.Windows.Forms.Control"/> using the TAB key.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new bool TabStop 
        { 
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }
        /// <summary>
        /// Gets the collection of objects that are bound to this <see cref="T:System.Windows.Forms.Control"/>.
        /// </summary>
        [Category("Data")]
        [Browsable(false)]
        [XmlIgnore]
        public new ControlBindingsCollection DataBindings
        {
            get { return base.DataBindings; }
        }
        /// <summary>
        /// Gets or sets the object that contains data about the control.
        /// </summary>
        [Category("Data")]
        [Browsable(false)]
        [XmlIgnore]
        public new object Tag 
        { 
            get { return base.Tag; }
            set { base.Tag = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control causes validation to 
        /// be performed on any controls that require validation when it receives focus.
        /// </summary>
        [Category("Behavior")]
        [Browsable(false)]
        [XmlIgnore]
        public new bool CausesValidation 
        {
            get { return base.CausesValidation; }
            set { base.CausesValidation = value; }
        }
        /// <summary>
        /// Gets or sets the edges of the container to which a control is bound and 
        /// determines how a control is resized with its parent.
        /// <exception cref="T:InvalidEnumArgumentException">the value assigned is not one of
        /// the <see cref="T:AnchorStyles"/> values.</exception>
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new AnchorStyles Anchor 
        { 
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }
        /// <summary>
        /// Gets or sets the coordinates of the upper-left corner of the control relative 
        /// to the upper-left corner of its container.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new Point Location 
        { 
            get { return base.Location; }
            set { base.Location = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control can be automatically repositioned 
        /// and scaled to make its contents visible.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new bool AutoScroll 
        { 
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; }
        }
        /// <summary>
        /// Gets or sets the size of the auto-scroll margin.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new Size AutoScrollMargin 
        { 
            get { return base.AutoScrollMargin; }
            set { base.AutoScrollMargin = value; }
        }
        /// <summary>
        /// Gets or sets the minimum size of the auto-scroll.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new Size AutoScrollMinSize 
        {
            get { return base.AutoScrollMinSize; }
            set { base.AutoScrollMinSize = value; }
        }
        /// <summary>
        /// Gets or sets which control borders are docked to its parent control 
        /// and determines how a control is resized with its parent.
        /// </summary>
        /// <exception cref="T:InvalidEnumArgumentException">the value assigned is not one of the
        /// <see cref="T:DockStyle"/> values.</exception>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new DockStyle Dock 
        { 
            get { return base.Dock; }
            set { base.Dock = value; }
        }
        /// <summary>
        /// Gets or sets the space between controls.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new Padding Margin 
        { 
            get { return base.Margin; }
            set { base.Margin = value; }
        }
        /// <summary>
        /// Gets or sets padding within the control.
        /// </summary>
        [Category("Layout")]
        [Browsable(false)]
        [XmlIgnore]
        public new Padding Padding 
        { 
            get { return base.Padding; }
            set { base.Padding = value; }
        }
        #endregion
        #endregion
        #region data binding internal properties
        /// <summary>
        /// Gets the <see cref="T:System.Windows.Forms.CurrencyManager"/> of the connected <see cref="M:DataSource"/>.
        /// </summary>
        protected CurrencyManager BindingManager
        {
            get { return m_cmBindingManager; }
        }
        /// <summary>
        /// Gets or sets the collection of properties from the <see cref="M:DataSource"/> 
        /// to display on the control.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        protected PropertyDescriptorCollection PropertiesCollection
        {
            get { return m_propsCollection; }
            set
            {
                if (m_propsCollection != value)
                {
                    m_propsCollection = value;
                }
            }
        }
        #endregion
        #region constructors
        /// <summary>
        /// Class constructor.
        /// </summary>
        public CCustomizedUserControl()
        {
            this.InitializeComponent();

            base.AutoSize = DEFAULT_AUTOSIZE;

            // DPI is read once here and used for every later conversion, so it must be set before
            // the size below is converted. CreateGraphics also creates the window handle.
            using (Graphics g = this.CreateGraphics())
            {
                m_fDpiX = g.DpiX;
                m_fDpiY = g.DpiY;
            }

            // The float size starts as the default pixel size converted to millimetres, not
            // rounded. Later assignments through SizeF round it.
            m_szfSize = new SizeF(this.ConvertX(GraphicsUnit.Pixel, m_guMeasureUnits, base.Size.Width),
                this.ConvertY(GraphicsUnit.Pixel, m_guMeasureUnits, base.Size.Height));

            // Must run last, because until it does, GetProperties of this control returns null.
            CreatePropertyDescriptorCollection();
        }

        /// <summary>
        /// Constructor used to deserialize ISerializable.
        /// </summary>
        /// <param name="si">Serialization info.</param>
        /// <param name="context">Deserialization context.</param>
        /// <exception cref="T:SerializationException">Cannot deserialize unnamed property.</exception>
        protected CCustomizedUserControl(SerializationInfo si, StreamingContext context)
            : this()
        {
            PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(this);
            // Reads the table written by GetObjectData, which maps property names to values.
            Hashtable ht = si.GetValue("Properties", typeof(Hashtable)) as Hashtable;

            if (ht != null)
            {
                // The formatter fills a table only after the whole graph is read, so it is
                // filled here before its entries are applied.
                ht.OnDeserialization(this);
                foreach (DictionaryEntry de in ht)
                {
                    string name = de.Key as string;
                    object value = de.Value;
                    // A null or empty key, including a key that is not a string, stops
                    // deserialization with SerializationException.
                    if (name == null || name == "")
                    {
                        throw new SerializationException(ControlsLocalizer.CouldNotGetPropertyNameToDeserialize);
                    }
                    // Names that no property matches are skipped.
                    PropertyDescriptor prop = pds.Find(name, false);
                    if (prop != null)
                    {
                        // Values are applied in Hashtable order, which is undefined, so setters
                        // must not depend on each other's order.
                        prop.SetValue(this, value);
                    }
                }
            }
            CreatePropertyDescriptorCollection();
        }
        #endregion
        #region events
        /// <summary>
        /// Occurs when a property value is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when a property value of the component has changed through the component change service.
        /// </summary>
        public event ComponentChangedEventHandler ComponentChanged;
        #endregion

        #region event handlers
        #region overriden events handler
        /// <summary>
        /// Raises the System.Windows.Forms.Control.ParentChanged event.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            // The parent's units are taken only when the parent implements IMeasureUnitsDependant.
            // Existing float values are not converted by this.
            IMeasureUnitsDependant mud = this.Parent as IMeasureUnitsDependant;
            if (mud != null)
                this.MeasureUnits = mud.MeasureUnits;
            base.OnParentChanged(e);
        }
        /// <summary>
        /// Scales the control unless its font is currently changing.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Set only while the Font setter runs. With AutoScaleMode.Font from
            // InitializeComponent, a font change would otherwise rescale the pixel bounds, and
            // OnResize would turn that into a new SizeF. Skipping the scaling keeps the size in
            // measure units unchanged by a font change.
            if (m_bFontChanging == true)
            {
                return;
            }

            base.ScaleControl(factor, specified);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // The flag is saved and restored, not cleared, because this override also runs inside
            // the SizeF setter while that setter writes base.Size. That setter has already set the
            // flag and clears it in its own finally.
            bool rsz = m_bResizing;
            // With the flag set, the SizeF setter called below stores the size converted from
            // pixels and does not write it back to base.Size. A pixel change therefore never loops
            // back into another resize.
            m_bResizing = true;
            try
            {
                SizeF szfSize = new SizeF(this.ConvertX(GraphicsUnit.Pixel, m_guMeasureUnits, base.Size.Width),
                               this.ConvertY(GraphicsUnit.Pixel, m_guMeasureUnits, base.Size.Height));
                PropertyDescriptor pd = TypeDescriptor.GetProperties(this)["SizeF"];
                // The value goes through the collection this control returns from GetProperties,
                // so the descriptor built by CreatePropertyDescriptorCollection for SizeF is used.
                pd.SetValue(this, szfSize);
                base.OnResize(e);
            }
            finally
            {
                m_bResizing = rsz;
            }
        }
        /// <summary>
        /// Raises the System.Windows.Forms.Control.LocationChanged event.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            // Set while Position itself moves the control. The pixel location it writes is a
            // rounded copy of the float position and must not be converted back over it. In that
            // case base.OnLocationChanged is skipped too, so LocationChanged is not raised for
            // moves made through Position.
            if (m_bChangingLocation)
                return;
            m_bChangingLocation = true;
            try
            {
                PointF ptfLocation = new PointF((float)this.ConvertX(GraphicsUnit.Pixel, m_guMeasureUnits, base.Location.X),
                    (float)this.ConvertY(GraphicsUnit.Pixel, m_guMeasureUnits, base.Location.Y));
                PropertyDescriptor pd = TypeDescriptor.GetProperties(this)["Position"];
                // The Position setter sees m_bChangingLocation set, so it only rounds and stores
                // the value and does not write Location again. For example, in millimetres a
                // converted 12.34 is stored as 12.3.
                pd.SetValue(this, ptfLocation);
                base.OnLocationChanged(e);
            }
            finally
            {
                m_bChangingLocation = false;
            }
        }

        /// <summary>
        /// Performs the work of setting the specified bounds of this control.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
        }

        #endregion
        /// <summary>
        /// Called when <see cref="CCustomizedUserControl.Position"/> has changed the control location.
        /// </summary>
        protected virtual void OnLocationFChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Called when <see cref="CCustomizedUserControl.SizeF"/> has changed.
        /// </summary>
        protected virtual void OnSizeFChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Raises the <see cref="E:System.ComponentModel.IComponentChangeService.ComponentChanged"/> event, if
        /// any handlers are attached to the event.
        /// </summary>
        protected virtual void OnComponentChanged(ComponentChangedEventArgs e)
        {
            ComponentChangedEventHandler handler = this.ComponentChanged;
            IComponentChangeService svc = this.ComponentChangeService;
            PropertyChangedEventArgs pcargs = new System.ComponentModel.PropertyChangedEventArgs(e.Member.Name);
            this.OnPropertyChanged(pcargs);

            // The designer's change service is notified only when a ComponentChanged handler is
            // attached as well as the service being available. PropertyChanged above is raised in
            // every case.
            if (handler != null && svc != null)
            {
                svc.OnComponentChanged(e.Component, e.Member, e.OldValue, e.NewValue);
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="CCustomizedUserControl.PropertyChanged"/> event.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (this.PropertyChanged != null)
                handler(this, e);
        }
        /// <summary>
        /// Called, when the <see cref="M:CCustomizedUserControl.MaximumSizeF"/> is updated.
        /// </summary>
        protected virtual void OnMaxSizeFChanged()
        {
        }
        /// <summary>
        /// Called, when the <see cref="M:CCustomizedUserControl.MinimumSizeF"/> is updated.
        /// </summary>
        protected virtual void OnMinSizeFChanged()
        {
        }

        /// <summary>
        /// Called by <see cref="M:Name"/> if current name changed.
        /// </summary>
        protected virtual void OnRename()
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs("Name");
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// Called when <see cref="M:System.ComponentModel.Component.Site"/> is getting changed.
        /// </summary>
        protected virtual void OnDesignModeChanging()
        {
            if (DesignModeChanging != null)
                DesignModeChanging(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when <see cref="M:System.ComponentModel.Component.Site"/> is changed.
        /// </summary>
        protected virtual void OnDesignModeChanged()
        {
            if (DesignModeChanged != null)
                DesignModeChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Called when DataSource changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDataSourceChanged(EventArgs e)
        {
            if (DataSourceChanged != null)
                DataSourceChanged(this, e);
            // DataSourceChanged handlers run before PropertyChanged for "DataSource".
            OnPropertyChanged(new PropertyChangedEventArgs("DataSource"));
        }

        /// <summary>
        /// Called when DataSource changing.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDataSourceChanging(EventArgs e)
        {
            if (DataSourceChanging != null)
                DataSourceChanging(this, e);
        }
        /// <summary>
        /// Called when property DisplayMember properties are changed.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDisplayMemberChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Resynchronzes the items in the control with the <see cref="M:BindingManager"/> List.
        /// </summary>
        protected virtual void SetItemsList(IList items)
        {
        }

        /// <summary>
        /// Sets the item at the specified index in the control to the specified value.
        /// </summary>
        protected virtual void SetItem(int index, object value)
        {
        }
        #endregion
        /// <summary>
        /// Creates the collection of properties exposed through the custom type descriptor.
        /// </summary>
        protected virtual void CreatePropertyDescriptorCollection()
        {
            // Built from scratch. This collection is what GetProperties hands out, and until it is
            // built GetProperties returns null.
            this.m_propsCollection = new PropertyDescriptorCollection(null);

            Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The second argument bypasses this class's own ICustomTypeDescriptor, which would
            // otherwise return the collection that is being built here.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, true))
            {
                PropertyDescriptor property = pd;
                // Only browsable properties whose ComponentType lies in this assembly are wrapped
                // for display names. All others are added as they are.
                if ((pd.ComponentType.Assembly == assembly) && pd.IsBrowsable)
                {
                    property = new DisplayNamePropertyDescriptor(pd);
                }

                this.m_propsCollection.Add(property);
            }
        }
        /// <summary>
        /// Prevents the control from executing any layout operations.
        /// </summary>
        protected void StopLayout()
        {
            // Only sets the flag read through LayoutAllowed. Nothing in this class consults it.
            m_bLayoutAllowed = false;
        }
        /// <summary>
        /// Allows the control to execute layout operations.
        /// </summary>
        protected void ContinueLayout()
        {
            m_bLayoutAllowed = true;
        }
        #region private methods
        /// <summary>
        /// Horizontal values use DpiX, vertical ones DpiY. Callers pass the field m_guMeasureUnits,
        /// not the MeasureUnits getter.
        /// </summary>
        private float ConvertX(GraphicsUnit unitsFrom, GraphicsUnit unitsTo, float fromValue)
        {
            return CUtils.Convert(unitsFrom, unitsTo, fromValue, m_fDpiX);
        }

        private float ConvertY(GraphicsUnit unitsFrom, GraphicsUnit unitsTo, float fromValue)
        {
            return CUtils.Convert(unitsFrom, unitsTo, fromValue, m_fDpiY);
        }

        private PropertyDescriptor GetPropertyDescriptor(string propertyName)
        {
            // Type-level descriptors, cached on first use. They are used only to fill
            // ComponentChangedEventArgs.
            if (m_pclPropertiesCollection == null)
                m_pclPropertiesCollection = TypeDescriptor.GetProperties(typeof(CCustomizedUserControl));
            return m_pclPropertiesCollection.Find(propertyName, false);
        }

        private void SetDataConnection(object dataSource, BindingMemberInfo displayMember, bool refreshExisting)
        {
            // Re-entry guard. Handlers raised from here, or events from the data source, may call
            // back while the connection is half updated, and such nested calls are ignored.
            if (m_bChangingConnection)
            {
                return;
            }

            bool dsChanged = m_oDataSource != dataSource;
            bool memberChanged = !m_bmiDisplayMember.Equals(displayMember);

            try
            {
                // Work is done only for a new source, a new member or an explicit refresh. With
                // none of these the method only clears the guard.
                if (dsChanged || refreshExisting || memberChanged)
                {
                    m_bChangingConnection = true;
                    IList oldList = null;
                    bool dsWasBound = false;

                    //Remove bindings with existing DataSource
                    if (this.BindingManager != null)
                    {
                        oldList = this.BindingManager.List;
                        dsWasBound = true;
                    }
                    // UnbindDataSource reads m_oDataSource, so it must run before that field is
                    // overwritten. Otherwise the old source's handlers would stay attached.
                    UnbindDataSource();

                    //Apply new values without invoking events
                    m_oDataSource = dataSource;
                    m_bmiDisplayMember = displayMember;

                    //Set binding with new DataSource
                    BindDataSource();

                    //If control is loading or dataSource is not initialized
                    //we will rebind it later
                    if (m_bDataSourceInitialized)
                    {
                        CurrencyManager cm = null;

                        if ((dataSource != null) && (this.BindingContext != null) && Convert.IsDBNull(dataSource) != true)
                        {
                            cm = (CurrencyManager)this.BindingContext[dataSource, displayMember.BindingPath];
                        }
                        if (this.BindingManager != cm)
                        {
                            //Unbind old binding manager
                            if (this.BindingManager != null)
                            {
                                this.BindingManager.ItemChanged -= new ItemChangedEventHandler(BindingManager_ItemChanged);
                            }

                            m_cmBindingManager = cm;

                            //Bind new binding manager
                            if (this.BindingManager != null)
                            {
                                this.BindingManager.ItemChanged += new ItemChangedEventHandler(BindingManager_ItemChanged);
                            }
                        }

                        //DisplayMember changed or we set new DataSource
                        if ((this.BindingManager != null) && (memberChanged || dsChanged))
                        {
                            // A non-empty member must name a non-list property of the list items,
                            // otherwise ArgumentException is thrown.
                            if ((displayMember.BindingMember != null) && displayMember.BindingMember.Length > 0)
                            {
                                if (!(BindingManagerHasProperty(displayMember)))
                                {
                                    throw new ArgumentException(ControlsLocalizer.Error_WrongDisplayMemberSpecified);
                                }
                            }
                        }

                        //We need update
                        if ((this.BindingManager != null) && (dsChanged || memberChanged || refreshExisting))
                        {
                            // A full reload through BindingManager_ItemChanged with null args
                            // happens on a member change. On a refresh it happens when a manager
                            // was bound before or the list instance differs.
                            if (memberChanged ||
                                (refreshExisting && (dsWasBound || oldList != this.BindingManager.List)))
                            {
                                BindingManager_ItemChanged(this.BindingManager, null);
                            }
                        }
                    }
                }

                // These are raised whenever the member or the source differs, even when the source
                // is not yet initialized and nothing was rebound.
                if (memberChanged)
                {
                    OnDisplayMemberChanged(EventArgs.Empty);
                }

                if (dsChanged || memberChanged)
                {
                    OnDataSourceChanged(EventArgs.Empty);
                }
            }
            finally
            {
                // The guard is cleared even when the member check throws, so later connections are
                // not blocked.
                m_bChangingConnection = false;
            }

        }

        private void BindDataSource()
        {
            if (m_oDataSource == null)
            {
                return;
            }

            //Binds to Disposed event
            IComponent cp = m_oDataSource as IComponent;
            // Disposal of a component source drops the connection through DataSourceDisposed.
            if (cp != null)
            {
                cp.Disposed += new EventHandler(DataSourceDisposed);
            }

            //Binds to Initialization event, only necessary until the
            //DataSource control is loaded if it is still loading
            ISupportInitializeNotification list = m_oDataSource as ISupportInitializeNotification;
            // A source that is still initializing is not read now. m_bDataSourceInitialized stays
            // false until the Initialized event calls DataSourceInitialized, which reconnects with
            // refreshExisting.
            if (list != null && !list.IsInitialized)
            {
                list.Initialized += new EventHandler(DataSourceInitialized);
                // Records the subscription so that UnbindDataSource removes the handler only when
                // it was added.
                m_bInitializationBinded = true;
                m_bDataSourceInitialized = false;
            }
            else
                m_bDataSourceInitialized = true;

            //When changing between BindingSource's source
            //also need update DataMember
            CBindingSource bindingSource = m_oDataSource as CBindingSource;
            if (bindingSource != null)
            {
                // Switching the inner source of a CBindingSource triggers a check of DisplayMember
                // and a rebind.
                bindingSource.BindingSourceChanged += new EventHandler(bsBindingSource_BindingSourceChanged);
            }
        }

        private void UnbindDataSource()
        {
            if (m_oDataSource == null)
            {
                return;
            }

            //Looses Disposed bind
            IComponent comp = m_oDataSource as IComponent;
            if (comp != null)
            {
                comp.Disposed -= new EventHandler(DataSourceDisposed);
            }

            //Looses Initialized if it is binded
            ISupportInitializeNotification list = m_oDataSource as ISupportInitializeNotification;
            if (list != null && m_bInitializationBinded)
            {
                list.Initialized -= new EventHandler(DataSourceInitialized);
                m_bInitializationBinded = false;
            }

            CBindingSource bindingSource = m_oDataSource as CBindingSource;
            if (bindingSource != null)
            {
                bindingSource.BindingSourceChanged -= new EventHandler(bsBindingSource_BindingSourceChanged);
            }
        }

        private bool BindingManagerHasProperty(BindingMemberInfo bindingMemberInfo)
        {
            if (this.BindingManager != null)
            {
                //Check BindingManager
                PropertyDescriptorCollection col = this.BindingManager.GetItemProperties();
                for (int i = 0; i < col.Count; i++)
                {
                    // Compares with BindingField, the last part of a dotted member path.
                    // Properties whose type is an IList do not count, so a member naming a child
                    // list is rejected.
                    if ((col[i].Name == bindingMemberInfo.BindingField) &&
                        !typeof(IList).IsAssignableFrom(col[i].PropertyType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void DataSourceDisposed(object sender, EventArgs e)
        {
            // A disposed source is dropped together with the member. refreshExisting forces the
            // rebinding even if nothing else differs.
            SetDataConnection(null, new BindingMemberInfo(string.Empty), true);
        }

        private void DataSourceInitialized(object sender, EventArgs e)
        {
            SetDataConnection(m_oDataSource, m_bmiDisplayMember, true);
        }

        private void BindingManager_ItemChanged(object sender, ItemChangedEventArgs e)
        {
            if (this.BindingManager != null)
            {
                // Null args, or index -1 for a reset list, mean the whole list is reloaded through
                // SetItemsList. Otherwise only the one index is passed to SetItem.
                if (e == null || e.Index < 0)
                {
                    //Update all indices
                    this.SetItemsList(this.BindingManager.List);
                }
                else
                {
                    //Refresh one single index
                    this.SetItem(e.Index, this.BindingManager.List[e.Index]);
                }
            }
        }

        private void bsBindingSource_BindingSourceChanged(object sender, EventArgs e)
        {
            //Check that new BindingSource have DisplayMember column
            CBindingSource bindingSource = m_oDataSource as CBindingSource;
            if (bindingSource != null)
            {
                // Clearing DisplayMember goes through its setter, which reconnects with the empty
                // member itself, so the reconnect below is skipped.
                if (!bindingSource.ContainsColumn(m_bmiDisplayMember.BindingField))
                {
                    this.DisplayMember = null;
                    return;
                }
            }

            SetDataConnection(m_oDataSource, m_bmiDisplayMember, true);
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// Sets the information about this instance.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming contex.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this);
            Hashtable ht = new Hashtable();
            XmlIgnoreAttribute xii = new XmlIgnoreAttribute();
            BrowsableAttribute ba = new BrowsableAttribute(true);
            foreach (PropertyDescriptor prop in props)
            {
                // Only properties without XmlIgnore and with Browsable(true) are saved, judged by
                // the attributes their descriptors report. MeasureUnits and the hidden framework
                // properties are therefore left out.
                if (!prop.Attributes.Contains(xii) && prop.Attributes.Contains(ba))
                {
                    // Values are stored as they are, so each must be serializable itself. The key
                    // is the name the deserialization constructor looks up.
                    ht.Add(prop.Name, prop.GetValue(this));
                }
            }
            info.AddValue("Properties", ht);
        }
        #endregion
        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Returns a collection of the type's custom attributes.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Returns the type's class name.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Returns a component's name.
        /// </summary>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Returns a type's custom type converter.
        /// </summary>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Returns a type's default event.
        /// </summary>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Returns a type's default property.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Returns an editor of the specified type.
        /// </summary>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Returns a collection of the type's custom events using an array of attributes as a filter.
        /// </summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Returns a type's collection of events.
        /// </summary>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Returns a collection of the type's custom properties using  an array of attributes as a filter.
        /// </summary>
        /// <param name="attributes"></param>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored. Callers get the full cached collection, including
            // non-browsable entries, and the same instance on every call.
            return this.m_propsCollection;
        }

        /// <summary>
        /// Returns a collection of the type's custom properties.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // The same shared instance as the filtered overload.
            return this.m_propsCollection;
        }

        /// <summary>
        /// Returns an object that owns this custom type descriptor instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion
        /// <summary>
        /// Releases the unmanaged resources used by the Component and optionally releases the managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }



        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}

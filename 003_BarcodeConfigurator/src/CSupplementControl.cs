using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using System.Resources;

using System.Drawing.Design;

using Neodynamic.WinControls.BarcodeProfessional;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator
{
    /// <summary>
    /// The control for the properties of the supplement bar code. Includes the 
	/// bar code type to use, the supplement code, the separation and top margin.
    /// </summary>
    public class CSupplementControl : System.Windows.Forms.UserControl, IBarcodePropertyChanged, IValuesHandler
    {
        #region "// --- Variables ---"
        /// <summary>
        /// Holds the value of the <see cref="MeasureUnits"/> property.
        /// </summary>
        private GraphicsUnit m_muMeasureUnits;

        /// <summary>
        /// The combo box for the supplement. 
        /// </summary>
        CBaseComboControl<Supplement> ccboSupplementCombo;
        #endregion

        #region "// --- Events ---"
        /// <summary>
        /// Event triggered when the control supplement bar code property has a modified value.
        /// </summary>
        public event CBarcodePropertyChangedEventHandler BarcodePropertyChanged;
        #endregion

        #region "// --- Members ---"
        /// <summary>
        /// The measure units that are the default for the control for its sub controls to use.
        /// </summary>
        public GraphicsUnit MeasureUnits
        {
            get
            {
                return m_muMeasureUnits;
            }
            set
            {
                // Only a different unit is pushed to the boxes, and both value boxes always
                // receive the same input unit.
                if (m_muMeasureUnits != value)
                {
                    m_muMeasureUnits = value;
                    // Update the Supplement Separation and Supplement Top Margin measure units.
                    cvbSeparation.InputMeasureUnits = cvbTopMargin.InputMeasureUnits = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the supplement type for this barcode.
        /// </summary>
        public Supplement EanUpcSupplement
        {
            get
            {
                return ccboSupplementCombo.SelectedValue;
            }
            set
            {
                ccboSupplementCombo.SelectedValue = value;
            }
        }

        /// <summary>
        /// Gets or sets Supplement code for this barcode. 
        /// </summary>
        public string EanUpcSupplementCode
        {
            get
            {
                return this.ctxtSupplementCode.Text;
            }
            set
            {
                // Goes through CBaseTextboxControl.Text. A TextValidating handler on that box can
                // therefore refuse the code and keep the old one.
                this.ctxtSupplementCode.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the top margin of the supplment bar code 
        /// in the same measure unit as the value is.
        /// </summary>
        public float EanUpcSupplementTopMargin
        {
            get
            {
                return cvbTopMargin.Value;
            }
            set
            {
                cvbTopMargin.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the presentation offset from the end of the EAN or UPC barcode 
        /// in the same measure unit as the value is.
        /// </summary>
        public float EanUpcSupplementSeparation
        {
            get
            {
                return cvbSeparation.Value;
            }
            set
            {
                cvbSeparation.Value = value;
            }
        }
        #endregion

        #region "// --- Constructors and Destructors ---"
        /// <summary>
        /// The class constructor.
        /// </summary>
        public CSupplementControl()
        {
            //required for Windows Form Designer support
            InitializeComponent();
            // 
            // ccboSupplementCombo
            // 
            ccboSupplementCombo = new CBaseComboControl<Supplement>(CBarcodeConfigurationLocalizer.ControlCaptionType, Supplement.None, new System.Drawing.Size(88, 44));
            // All four inputs report through ValueChanged. The combo and the code box are hooked
            // here, the two value boxes in InitializeComponent.
            ccboSupplementCombo.SelectedValueChanged += new EventHandler(this.ValueChanged);
            // 
            // gbxMain
            // 
            this.gbxMain.Controls.Add(ccboSupplementCombo);
            // 
            // ccboSupplementCombo
            // 
            this.ccboSupplementCombo.TabIndex = 0;
            // The combo is built in code rather than by InitializeComponent, so its position is
            // set here and not taken from the resources.
            this.ccboSupplementCombo.Location = new System.Drawing.Point(2, 19);
            // 
            // ctxtSupplementCode
            // 
            ctxtSupplementCode.TextChanged += new EventHandler(this.ValueChanged);
        }

        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="maesureUnits">The measure units of the barcode.</param>
        /// <param name="eanUpcSupplement">The supplement type.</param>
        /// <param name="eanUpcSupplementCode">The supplement code.</param>
        /// <param name="eanUpcSupplementSeparation">The separation of the supplement.</param>
        /// <param name="eanUpcSupplementTopMargin">The top margin of the supplement.</param>
        public CSupplementControl(GraphicsUnit maesureUnits, Supplement eanUpcSupplement, string eanUpcSupplementCode, float eanUpcSupplementSeparation, float eanUpcSupplementTopMargin) : this()
        {
            // Units are assigned before the two distances, so the boxes already have the requested
            // input unit when the distances arrive. Each setter can raise ValueChanged, but
            // nothing can be subscribed to BarcodePropertyChanged yet.
            MeasureUnits = maesureUnits;
            EanUpcSupplement = eanUpcSupplement;
            EanUpcSupplementCode = eanUpcSupplementCode;
            EanUpcSupplementSeparation = eanUpcSupplementSeparation;
            EanUpcSupplementTopMargin = eanUpcSupplementTopMargin;
        }
        #endregion

        #region "// --- Implementation of IValuesHandler Interface ---"
        /// <summary>
        /// Sets the supplement barcode properties passed in the dictionary.
        /// </summary>
        /// <param name="properties">The supplement bar code properties by name.</param>
        public void SetValues(System.Collections.Generic.Dictionary<string, object> properties)
        {
            // Keys are compared exactly and unknown keys are ignored. Entries are applied in
            // dictionary order, and each applied one may raise BarcodePropertyChanged.
            foreach (System.Collections.Generic.KeyValuePair<string, object> pp in properties)
            {
                // A value of the wrong type fails its cast, and only that entry is skipped. For
                // example, a boxed double 2.0 for a margin does not unbox to float. A null value
                // for EanUpcSupplement also fails and is skipped.
                try
                {
                    if (pp.Key == "EanUpcSupplement")
                        this.EanUpcSupplement = (Supplement)pp.Value;
                    else if (pp.Key == "EanUpcSupplementCode")
                        this.EanUpcSupplementCode = (string)pp.Value;
                    else if (pp.Key == "EanUpcSupplementTopMargin")
                        this.EanUpcSupplementTopMargin = (float)pp.Value;
                    else if (pp.Key == "EanUpcSupplementSeparation")
                        this.EanUpcSupplementSeparation = (float)pp.Value;
                }
                catch (Exception )
                {
                }

            }
        }

        /// <summary>
        /// Gets the supplement barcode properties and put them into the dictionary.
        /// </summary>
        /// <param name="propertiesCollection">The dictionary for the supplement bar code properties.</param>
        public void GetValues(System.Collections.Generic.Dictionary<string, object> propertiesCollection)
        {
            // Add throws if a key is already present, so the dictionary must not hold these names
            // yet. The names match those read by SetValues and those reported by ValueChanged, so
            // values round-trip.
            propertiesCollection.Add("EanUpcSupplement", this.EanUpcSupplement);
            propertiesCollection.Add("EanUpcSupplementCode", this.EanUpcSupplementCode);
            propertiesCollection.Add("EanUpcSupplementTopMargin", this.EanUpcSupplementTopMargin);
            propertiesCollection.Add("EanUpcSupplementSeparation", this.EanUpcSupplementSeparation);
        }
        #endregion

        #region "// --- Event Raising Methods ---"

        /// <summary>
        /// Raises the <see cref="BarcodePropertyChanged" /> event.
        /// </summary>
        /// <param name="e">A <see cref="CBarcodePropertyChangedEventArgs"/> that contains the event data.</param>
        protected virtual void OnBarcodePropertyChanged(CBarcodePropertyChangedEventArgs e)
        {
            if (BarcodePropertyChanged != null)
                BarcodePropertyChanged(this, e);
        }
        #endregion


        #region "SupplementControl"
        #region "// ----- Private variables -----"
        /// <summary>
        /// The group box control for the supplement barcodes
        /// </summary>
        private System.Windows.Forms.GroupBox gbxMain;
        
        /// <summary>
        /// The top margin value box
        /// </summary>
        private BarcodeConfigurator.CBaseValueboxControl cvbTopMargin;
        
        /// <summary>
        /// The separation value box
        /// </summary>
        private BarcodeConfigurator.CBaseValueboxControl cvbSeparation;

        /// <summary>
        /// The supplement code.
        /// </summary>
        private BarcodeConfigurator.CBaseTextboxControl ctxtSupplementCode;

        /// <summary>
        /// The System.ComponentModel.Container variable
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion

        #region "// ----- Protected Functions and Subs -----"

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing)
		{
			if( disposing )
			{
                if (components != null)
                    components.Dispose();
            }
			base.Dispose( disposing );
		}
		#endregion

        #region "// ----- Private Functions and Subs -----"
        /// <summary>
        /// IMPORTANT NOTE:
        /// For localization support do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSupplementControl));
            this.gbxMain = new System.Windows.Forms.GroupBox();
            this.cvbTopMargin = new BarcodeConfigurator.CBaseValueboxControl();
            this.cvbSeparation = new BarcodeConfigurator.CBaseValueboxControl();
            this.ctxtSupplementCode = new BarcodeConfigurator.CBaseTextboxControl();
            this.gbxMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxMain
            // 
            this.gbxMain.Controls.Add(this.cvbTopMargin);
            this.gbxMain.Controls.Add(this.cvbSeparation);
            this.gbxMain.Controls.Add(this.ctxtSupplementCode);
            resources.ApplyResources(this.gbxMain, "gbxMain");
            this.gbxMain.Name = "gbxMain";
            this.gbxMain.TabStop = false;
            // 
            // cvbTopMargin
            // 
            resources.ApplyResources(this.cvbTopMargin, "cvbTopMargin");
            this.cvbTopMargin.DpiToUse = 96F;
            this.cvbTopMargin.InputMeasureUnits = System.Drawing.GraphicsUnit.Millimeter;
            this.cvbTopMargin.Name = "cvbTopMargin";
            this.cvbTopMargin.OutMeasureUnits = System.Drawing.GraphicsUnit.Inch;
            this.cvbTopMargin.ResultValue = 0F;
            this.cvbTopMargin.Value = 0F;
            this.cvbTopMargin.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // cvbSeparation
            // 
            resources.ApplyResources(this.cvbSeparation, "cvbSeparation");
            this.cvbSeparation.DpiToUse = 96F;
            this.cvbSeparation.InputMeasureUnits = System.Drawing.GraphicsUnit.Millimeter;
            this.cvbSeparation.Name = "cvbSeparation";
            this.cvbSeparation.OutMeasureUnits = System.Drawing.GraphicsUnit.Inch;
            this.cvbSeparation.ResultValue = 0F;
            this.cvbSeparation.Value = 0F;
            this.cvbSeparation.ValueChanged += new System.EventHandler(this.ValueChanged);
            // 
            // ctxtSupplementCode
            // 
            resources.ApplyResources(this.ctxtSupplementCode, "ctxtSupplementCode");
            this.ctxtSupplementCode.Name = "ctxtSupplementCode";
            this.ctxtSupplementCode.ResultValue = "";
            // 
            // CSupplementControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbxMain);
            this.Name = "CSupplementControl";
            this.gbxMain.ResumeLayout(false);
            this.gbxMain.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        #region "// --- Controls Events Handlers ---"
        /// <summary>
        /// Handles the ValueChanged event.
        /// </summary>
        /// <param name="sender">Object causing the event.</param>
        /// <param name="e">Event information.</param>
        private void ValueChanged(object sender, System.EventArgs e)
        {
            // Senders that do not implement IValueProperty are ignored.
            IValueProperty value = sender as IValueProperty;
            if (value == null)
            {
                return;
            }

            string propertyName = string.Empty;
            if (sender == ccboSupplementCombo)
            {
                propertyName = "EanUpcSupplement";
            }
            else if (sender == ctxtSupplementCode)
            {
                propertyName = "EanUpcSupplementCode";
            }
            else if (sender == cvbTopMargin)
            {
                propertyName = "EanUpcSupplementTopMargin";
            }
            else if (sender == cvbSeparation)
            {
                propertyName = "EanUpcSupplementSeparation";
            }
            else
            { // Unknown control that raised the event.
                return;
            }

            // Reports the sender's ResultValue, not the Value returned by the properties above.
            // For the value boxes these are separate properties.
            CBarcodePropertyChangedEventArgs args = new CBarcodePropertyChangedEventArgs(propertyName, value.ResultValue);
            OnBarcodePropertyChanged(args);
        }
		#endregion
        #endregion
    }

    #region The Supplement Barcode Property Changed EventArgs
	/// <summary>
	/// An EventArgs class used with the EanUpcSupplement BarcodePropertyChanged event.
	/// </summary>
	public class CBarcodePropertyChangedEventArgs : System.EventArgs
	{
        /// <summary>
        /// The bar code property name.
        /// </summary>
		public string PropertyName;

        /// <summary>
        /// The bar code property value.
        /// </summary>
		public object PropertyValue;

		/// <summary>
		/// The class constructor.
		/// </summary>
        /// <param name="propertyName">The property name</param>
        /// <param name="propertyValue">The property value.</param>
		public CBarcodePropertyChangedEventArgs(string propertyName, object propertyValue)
		{
			// These are public fields. A handler can change them, and every later handler of the
			// same event sees the change.
			PropertyName = propertyName;
			PropertyValue = propertyValue;
		}
    }
    #endregion
}

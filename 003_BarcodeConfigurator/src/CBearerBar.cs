/*
 * A group box that edits a barcode's bearer bar, holding a style drop-down built in code and a
 * width value box. A change in either control becomes a BarcodePropertyChanged event keyed
 * "BearerBarStyle" or "BearerBarWidth". SetValues and GetValues use the same keys, so a caller can
 * read, store and restore both settings by name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfigurator
{
    public partial class CBearerBar : System.Windows.Forms.UserControl, IBarcodePropertyChanged, IValuesHandler
    {
        private GraphicsUnit m_muMeasureUnits;

        public GraphicsUnit MeasureUnits
        {
            get
            {
                return m_muMeasureUnits;
            }

            private set
            {
                // Also switches the width box's display unit, which reformats its text.
                ctxtBearerBarWidth.InputMeasureUnits = m_muMeasureUnits = value;
            }

        }

        public BearerBarStyle BearerBarStyle
        {
            get
            {
                return this.cbotBearerBarStyle.SelectedValue;
            }
            set
            {
                // Assigning only on a difference keeps an equal value from reaching the child
                // control again.
                if (cbotBearerBarStyle.SelectedValue != value)
                    cbotBearerBarStyle.SelectedValue = value;

            }
        }

        public float BearerBarWidth
        {
            get
            {
                return ctxtBearerBarWidth.Value;
            }
            set
            {
                if (ctxtBearerBarWidth.Value != value)
                    ctxtBearerBarWidth.Value = value;

            }
        }

        public CBearerBar()
        {
            InitializeComponent();

            // InitializeComponent does not create this field, so it is built here, sized like the
            // width box and placed at (6,19) in the group box.
            cbotBearerBarStyle = new CBaseComboControl<BearerBarStyle>(BarcodeConfigurator.Localization.CBarcodeConfigurationLocalizer.ControlCaptionStyle, BearerBarStyle.None, ctxtBearerBarWidth.Size);
            cbotBearerBarStyle.SelectedValueChanged += new EventHandler(cbotBearerBarStyle_SelectedIndexChanged);
            this.gbxBearerBar.Controls.Add(cbotBearerBarStyle);

            cbotBearerBarStyle.Location = new System.Drawing.Point(6, 19);
            cbotBearerBarStyle.TabIndex = 2;
        }

        public CBearerBar(GraphicsUnit measureUnits, BearerBarStyle bearerBarStyle, float bearerBarWidth)
            : this()
        {
            // Values set in the constructor raise no BarcodePropertyChanged, because no handler
            // can be attached yet.
            MeasureUnits = measureUnits;
            this.BearerBarStyle = bearerBarStyle;
            this.BearerBarWidth = bearerBarWidth;
        }

        #region IValuesHandler Members

        /// <summary>
        /// Keys other than the two names are ignored; a value of the wrong type, such as a boxed
        /// double for the width, fails its cast and is skipped without stopping the loop.
        /// </summary>
        public void SetValues(System.Collections.Generic.Dictionary<string, object> properties)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, object> item in properties)
            {
                try
                {
                    if (item.Key == "BearerBarStyle")
                        this.BearerBarStyle = (BearerBarStyle)item.Value;

                    else if (item.Key == "BearerBarWidth")
                        this.BearerBarWidth = (float)item.Value;

                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if either key is already present, so the caller must pass a
        /// dictionary without them.
        /// </summary>
        public void GetValues(Dictionary<string, object> propertiesCollection)
        {
            propertiesCollection.Add("BearerBarStyle", this.BearerBarStyle);
            propertiesCollection.Add("BearerBarWidth", this.BearerBarWidth);
        }

        #endregion

        #region IBarcodePropertyChanged Members

        public void OnBarcodePropertyCahnged(CBarcodePropertyChangedEventArgs e)
        {
            if (BarcodePropertyChanged != null)
                BarcodePropertyChanged(this, e);
        }

        private void ctxtBearerBarsWidth_ValueChanged(object sender, EventArgs e)
        {
            // Each handler reports the child's current value under the same key that SetValues
            // accepts.
            CBarcodePropertyChangedEventArgs brcPropChanged = new CBarcodePropertyChangedEventArgs("BearerBarWidth", this.ctxtBearerBarWidth.Value);
            OnBarcodePropertyCahnged(brcPropChanged);
        }

        public event CBarcodePropertyChangedEventHandler BarcodePropertyChanged;
        #endregion

        private void cbotBearerBarStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            CBarcodePropertyChangedEventArgs brcPropChanged = new CBarcodePropertyChangedEventArgs("BearerBarStyle", cbotBearerBarStyle.SelectedValue);
            OnBarcodePropertyCahnged(brcPropChanged);
        }
    }
}

/*
 * Groups three value boxes for the quiet zone width and the top and bottom margins, and exposes
 * them as float properties and as entries in string-keyed property dictionaries. Values from the
 * constructor, the properties or SetValues are written into the boxes; GetValues reads them back
 * under "QuietZoneWidth", "TopMargin" and "BottomMargin". When a box reports a change, the handler
 * turns it into a BarcodePropertyChanged event carrying the same property name and the box's new
 * value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator
{
    public partial class CQuietZonesControl : UserControl, IBarcodePropertyChanged, IValuesHandler
    {
        private GraphicsUnit m_muMeasureUnits;
        public GraphicsUnit MeasureUnits
        {
            get { return m_muMeasureUnits; }
            // Pushes the unit to the boxes only when it differs from the field, so passing
            // GraphicsUnit.World, the enum's default, leaves the boxes on the Millimeter units set
            // by InitializeComponent.
            private set
            {
                if(m_muMeasureUnits != value)
                {
                    m_muMeasureUnits = value;
                    ctxtTop.InputMeasureUnits = ctxtBottom.InputMeasureUnits = ctxtQuietZoneWidth.InputMeasureUnits = value;
                }
            }
        }

        public float QuietZoneWidth
        {
            get
            {
                return ctxtQuietZoneWidth.Value;
            }
            set
            {
                // Writes only when the value differs, so an unchanged value never reaches the box.
                if(ctxtQuietZoneWidth.Value != value)
                {
                    ctxtQuietZoneWidth.Value = value;
                }
            }
        }

        public float TopMargin
        {
            get
            {
                return ctxtTop.Value;
            }
            set
            {
                if(ctxtTop.Value != value)
                {
                    ctxtTop.Value = value;
                }
            }
        }

        public float BottomMargin
        {
            get
            {
                return ctxtBottom.Value;
            }
            set
            {
                if(ctxtBottom.Value != value)
                {
                    ctxtBottom.Value = value;
                }
            }
        }

        public CQuietZonesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent creates the boxes before
        /// these setters touch them.
        /// </summary>
        public CQuietZonesControl(GraphicsUnit maesureUnits, float leftAndRightValue, float top, float bottom) : this()
        {
            MeasureUnits = maesureUnits;
            QuietZoneWidth = leftAndRightValue;
            TopMargin = top;
            BottomMargin = bottom;
        }

        /// <summary>
        /// Keys other than the three are ignored. A value not boxed as float, such as a double 5.0,
        /// fails the cast; the exception is written to debug output and the loop moves on to the
        /// next entry.
        /// </summary>
        public void SetValues(Dictionary<string, object> properties)
        {
            foreach (KeyValuePair<string, object> property in properties)
            {
                try
                {
                    if(property.Key == "QuietZoneWidth")
                    {
                        QuietZoneWidth = (float)property.Value;
                    }
                    else if(property.Key == "TopMargin")
                    {
                        TopMargin = (float)property.Value;
                    }
                    else if(property.Key == "BottomMargin")
                    {
                        BottomMargin = (float)property.Value;
                    }
                }
                catch(Exception eError)
                {
                    Debug.WriteLine(eError.Message);
                }
            }
        }

        /// <summary>
        /// Uses Add, so this throws if the dictionary already holds any of the three keys.
        /// </summary>
        public void GetValues(Dictionary<string, object> propertiesCollection)
        {
            propertiesCollection.Add("QuietZoneWidth", QuietZoneWidth);
            propertiesCollection.Add("TopMargin", TopMargin);
            propertiesCollection.Add("BottomMargin", BottomMargin);
        }


        #region IBarcodePropertyChanged

        public event CBarcodePropertyChangedEventHandler BarcodePropertyChanged;
        protected virtual void OnBarcodePropertyChanged(CBarcodePropertyChangedEventArgs e)
        {
            if (BarcodePropertyChanged != null)
                BarcodePropertyChanged(this, e);
        }


        /// <summary>
        /// Only the three boxes in this control are mapped; any other sender returns without
        /// raising an event.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            string sPropertyName = string.Empty;
            CBaseValueboxControl ctlValueBox = sender as CBaseValueboxControl;
            if(ctlValueBox == null)
            {
                return;
            }

            if(ctlValueBox == ctxtQuietZoneWidth)
            {
                sPropertyName = "QuietZoneWidth";
            }
            else if(ctlValueBox == ctxtTop)
            {
                sPropertyName = "TopMargin";
            }
            else if(ctlValueBox == ctxtBottom)
            {
                sPropertyName = "BottomMargin";
            }
            else
            {
                return; //unknow value
            }

            CBarcodePropertyChangedEventArgs args = new CBarcodePropertyChangedEventArgs(sPropertyName, ctlValueBox.Value);
            OnBarcodePropertyChanged(args);
        }
            #endregion
    }
}

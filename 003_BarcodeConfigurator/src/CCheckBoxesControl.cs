/*
 * A strip of checkboxes added at run time, one per boolean barcode property, where each checkbox's
 * Name serves as the property key. Toggling a box raises BarcodePropertyChanged with that name and
 * its checked state. SetValues and GetValues read and write the same name-to-bool pairs. The
 * control keeps its height equal to the auto-sized flow panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BarcodeConfigurator
{
    public partial class CCheckBoxesControl : UserControl, IBarcodePropertyChanged, IValuesHandler
    {
        #region Events

        public event CBarcodePropertyChangedEventHandler BarcodePropertyChanged;
        protected virtual void OnBarcodePropertyChanged(CBarcodePropertyChangedEventArgs e)
        {
            if(this.BarcodePropertyChanged != null)
                BarcodePropertyChanged(this, e);
        }

        #endregion

        #region Events Handlers

        void fpnlMainPanel_Resize(object sender, EventArgs e)
        {
            // The panel sizes itself to its checkboxes; copying its height lets the control grow
            // or shrink as boxes are added or wrap.
            if(this.Height != fpnlMainPanel.Height )
                 this.Height = fpnlMainPanel.Height;
        }

        void chkNewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chk =  sender as CheckBox;
            if (chk != null)
            {
                    CBarcodePropertyChangedEventArgs brcPropertyChangedEventArgs = new CBarcodePropertyChangedEventArgs(chk.Name, chk.Checked);
                    OnBarcodePropertyChanged(brcPropertyChangedEventArgs);
            }
        }

        #endregion


        #region Constructor

        public CCheckBoxesControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void AddCheckBox(string caption, string name, bool defaultValue)
        {
            CheckBox chk = new CheckBox();
            chk.Text = caption;
            chk.Name = name;
            chk.Checked = defaultValue;
            chk.AutoSize = true;

            fpnlMainPanel.Controls.Add(chk);

            // Subscribing after Checked is set means the default value raises no event.
            chk.CheckedChanged += new EventHandler(chkNewCheckBox_CheckedChanged);
        }

        
        #endregion

        #region IValuesHandler Members

        public void SetValues(System.Collections.Generic.Dictionary<string, object> properties)
        {
            //now lets find which of the properties are defined in this uiControl and Set their appropriate values
            foreach (System.Collections.Generic.KeyValuePair<string, object> item in properties)
            {
                // Only non-null bool values are considered; keys with no matching checkbox are
                // ignored by SetValue.
                if (item.Value != null && item.Value.GetType() == typeof(bool))
                {
                    try
                    {
                        this.SetValue(item.Key, (bool)item.Value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #region IValuesHandler Members
        /// <summary>
        /// Set the Value of the CheckBox that match the propertyName
        /// </summary>
        /// <param name="propertyName">Property Name. ex 'ShowText'</param>
        /// <param name="propertyValue">Property Value. True or False</param>
        public void SetValue(string propertyName, bool propertyValue)
        {
            // Checkboxes are looked up by Name; if two share a name, the indexer returns the
            // first.
            if (fpnlMainPanel.Controls.ContainsKey(propertyName))
            {
                CheckBox chk = fpnlMainPanel.Controls[propertyName] as CheckBox;
                if(chk != null)
                    chk.Checked = propertyValue;
            }
        }

        /// <summary>
        /// Names must be unique and not already in the dictionary, since Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        public void GetValues(Dictionary<string, object> propertiesCollection)
        {
            foreach (Control item in fpnlMainPanel.Controls)
            {
                CheckBox chk = item as CheckBox;
                if (chk != null)
                    propertiesCollection.Add(chk.Name, chk.Checked);
            }

        }

        #endregion
        #endregion
    }
}

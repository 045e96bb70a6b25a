using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace BarcodeConfigurator
{
    /// <summary>
    /// Control holding a label and a combobox
    /// </summary>
    /// <typeparam name="T">The enum type to use for populating the combobox</typeparam>
    public partial class CBaseComboControl<T> : UserControl, IValueProperty
    {

        #region events
        public event EventHandler SelectedValueChanged;

        #endregion

        #region Properties
        public Size ComboBoxSize
        {
            get { return cboValue.Size; }
            set { cboValue.Size = value; }
        }

        /// <summary>
        /// Gets or sets the value of the combo box.
        /// </summary>
        public T SelectedValue
        {
            // When nothing is selected, SelectedValue is null, and unboxing it to an enum T
            // throws.
            get { return (T)cboValue.SelectedValue; }
            set { cboValue.SelectedValue = value; }
        }
        /// <summary>
        /// Gets or sets the currently selected item in the combo box.
        /// </summary>
        public KeyValuePair<T, string> SelectedItem
        {
            get { return (KeyValuePair<T, string>)cboValue.SelectedItem; }
            set { cboValue.SelectedItem = value; }
        }
        /// <summary>
        /// Specifies the index of the currently 
        /// selected item in the combo box.
        /// </summary>
        public int SelectedIndex
        {
            get { return cboValue.SelectedIndex; }
            set { cboValue.SelectedIndex = value; }
        }
        #endregion

        #region Constructors and Destructors
        public CBaseComboControl()
        {
            this.InitializeComponent();

            CHelper.FillComboFromEnum<T>(cboValue);
        }

        /// <summary>
        /// Chaining to this() fills the combo from T before defaultValue is selected; otherwise the
        /// selection would find no matching item.
        /// </summary>
        public CBaseComboControl(string caption, T defaultValue, Size controlSize) : this()
        {
            this.Size = controlSize;
            lblCaption.Text = caption;
            cboValue.SelectedValue = defaultValue;
        }
        #endregion

        #region Methods
        protected virtual void OnSelectedValueChanged(EventArgs e)
        {
            if (SelectedValueChanged != null)
                SelectedValueChanged(this, e);
        }

        private void cboValue_SelectedValueChanged(object sender, EventArgs e)
        {
            OnSelectedValueChanged(e);
            //resize comboBox to hack UpdateLayout
            this.Size = new Size(this.Width - 1, this.Height);
        }

        private void lblCaption_Resize(object sender, EventArgs e)
        {
            PerformControlsLayout();
        }

        /// <summary>
        /// With the designer sizes (label 43x13, combo 75x21), auto-size gives 77x34 and sets the
        /// combo width to 75. The extra 2 matches the combo's x offset of 2.
        /// </summary>
        private void PerformControlsLayout()
        {
            //force auto sizing 
            if (this.AutoSize)
            {
                this.Size = new Size(Math.Max(lblCaption.Width, cboValue.Width + 2), cboValue.Height + lblCaption.Height);
                cboValue.Width = this.Width - 2;
            }

            // Label at y=2 with height 13 ends at 15, so the combo starts at 16.
            cboValue.Top = lblCaption.Bottom + 1;

        }
        #endregion

        #region GetValue and SetValue
        #region IValueProperty implementation
        public object ResultValue
        {
            get
            {
                return SelectedValue;
            }
            // Only an exact T is accepted, so a boxed underlying integer is silently ignored. A
            // null value throws at GetType.
            set
            {
                if(value.GetType()== typeof(T)) 
                    SelectedValue = (T)value;
            }
        }
        #endregion
        #endregion
    }
}

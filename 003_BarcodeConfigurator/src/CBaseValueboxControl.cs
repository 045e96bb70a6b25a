/*
 * A captioned numeric entry box made of a caption label, a text box and a unit label. The text
 * shows Value passed through CHelper.Convert from OutMeasureUnits to InputMeasureUnits, and the
 * reverse call turns typed text back into Value. Typing is filtered key by key in
 * txtValue_KeyPress, and each accepted edit is parsed into Value by txtValue_TextChanged. During
 * that parse, m_bHandleEvents keeps the Value setter from rewriting the text under the caret.
 * ValueChanged fires whenever Value really changes, whether from code or from typing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using BarcodeConfigurator.Localization;
using System.Threading;
using System.Globalization;

namespace BarcodeConfigurator
{
    //BaseControl is a composite control(label+textbox+label)
    public partial class CBaseValueboxControl : System.Windows.Forms.UserControl, IValueProperty
    {

        /// <summary>
        /// Gets or Sets the caption
        /// </summary>
        [Localizable(true)]
        public string Caption
        {
            get { return this.lblCaption.Text; }
            set { this.lblCaption.Text = value; }
        }

        /// <summary>
        /// Value's unit and the display unit; they start as inch and millimetre and are passed to
        /// every CHelper.Convert call.
        /// </summary>
        private GraphicsUnit m_muExternalMeasureUnits = GraphicsUnit.Inch;
        private GraphicsUnit m_muInputMeasureUnits = GraphicsUnit.Millimeter;

        /// <summary>
        /// Passed to every conversion; changing it does not refresh the shown text until the next
        /// SetControlText call.
        /// </summary>
        private float m_fDpiToUse = 96;

        /// <summary>
        /// Most digits allowed after the decimal separator while typing: 1 for millimetres, 4 for
        /// inches, 0 for pixels.
        /// </summary>
        private int m_iNumberOfDecimalPlaces;

        private float m_fValue;

        public float Value
        {
            get { return m_fValue; }
            set
            {
                // Only a real change updates the text and raises ValueChanged; assigning the
                // current value does nothing.
                if (m_fValue != value)
                {
                    m_fValue = value;

                    bool handleEvents = this.m_bHandleEvents;
                    handleEvents = true;
                    // SetControlText writes nothing while txtValue_TextChanged is running, because
                    // that handler clears m_bHandleEvents first, so the user's text and caret stay
                    // as typed.
                    this.SetControlText();
                    m_bHandleEvents = handleEvents;

                    this.OnValueChanged();
                }
            }
        }

        [DefaultValue(true)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        /// <summary>
        /// With AutoSize the control only grows: Mono's flow layout sizes an AutoSize control to
        /// its preferred size, which must then not fall below the size it was given.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferred = base.GetPreferredSize(proposedSize);
            return new Size(Math.Max(preferred.Width, Width), Math.Max(preferred.Height, Height));
        }

        public event EventHandler ValueChanged;


        /// <summary>
        /// Display format matching m_iNumberOfDecimalPlaces ("0.0", "0.0000" or "0"); the resize
        /// handler also measures it to find a minimum width.
        /// </summary>
        string m_sFormatString;

        public string MeasureUnitsShort
        {
            get
            {
                return this.lblMeasureUnits.Text;
            }
        }


        /// <summary>
        /// Taken from the current UI culture in the constructor and used for both parsing and
        /// formatting, so separators follow that culture.
        /// </summary>
        System.Globalization.NumberFormatInfo m_nfiNumberFormatInfo;


        /// <summary>
        /// False only while txtValue_TextChanged writes Value; SetControlText checks it so text is
        /// not fed back into the box being edited.
        /// </summary>
        bool m_bHandleEvents = true;

        public CBaseValueboxControl()
        {
            System.Globalization.CultureInfo cultureInfo;
            cultureInfo = Thread.CurrentThread.CurrentUICulture;

            m_nfiNumberFormatInfo = cultureInfo.NumberFormat;

            InitializeComponent();

            // The millimetre setup runs before any other overload changes the unit, so the unit
            // label and format never keep their placeholder values.
            SetMeasureUnitsOfControl(GraphicsUnit.Millimeter);
           
        }

        public CBaseValueboxControl(GraphicsUnit measureUnits) : this()
        {
            this.InputMeasureUnits = measureUnits;
        }

        /// <summary>
        /// The unit is fixed before Value is assigned, so the first text is formatted in the
        /// requested unit and precision.
        /// </summary>
        public CBaseValueboxControl(string caption, float defaultValue, Size size, GraphicsUnit measureUnits)
            : this(measureUnits)
        {
            this.Size = size;

            this.Value = defaultValue;
            this.Caption = caption;
        }

        protected void OnValueChanged()
        {
            if (this.ValueChanged != null)
                this.ValueChanged(this, new EventArgs());
        }


        private void SetMeasureUnitsOfControl(GraphicsUnit measureUnits)
        {
            m_sFormatString = "0.0";
            lblMeasureUnits.Text = CBarcodeConfigurationLocalizer.GraphicsUnitsMillimeter;
            m_iNumberOfDecimalPlaces = 1;

            m_muInputMeasureUnits = measureUnits;

            // Starts from the millimetre settings and overrides them for inch or pixel; any other
            // unit, such as Point, is stored as Millimeter, so InputMeasureUnits reads back
            // Millimeter.
            if (measureUnits == GraphicsUnit.Inch)
            {
                m_iNumberOfDecimalPlaces = 4;
                lblMeasureUnits.Text = CBarcodeConfigurationLocalizer.GraphicsUnitInch;
                m_sFormatString = "0.0000";
            }
            else if (measureUnits == GraphicsUnit.Pixel)
            {
                m_iNumberOfDecimalPlaces = 0;
                lblMeasureUnits.Text = CBarcodeConfigurationLocalizer.GraphicsUnitPixel;
                m_sFormatString = "0";
            }
            else
                m_muInputMeasureUnits = GraphicsUnit.Millimeter;

            // Reformats the current Value in the new unit and precision.
            SetControlText();

        }

        private void SetControlText()
        {
            if (m_bHandleEvents)
                txtValue.Text = CHelper.Convert(m_muExternalMeasureUnits,
                                            m_muInputMeasureUnits, m_fValue, m_fDpiToUse).ToString(m_sFormatString, m_nfiNumberFormatInfo);
        }

        /// <summary>
        /// Control keys such as Backspace match neither branch and are left to the text box;
        /// symbols such as '+' are dropped.
        /// </summary>
        private void txtValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) || e.KeyChar == ' ')
            {
                // Only digits and the first character of the culture's currency decimal separator
                // pass; letters, spaces and other punctuation, including a minus sign, are
                // dropped.
                if ((!char.IsDigit(e.KeyChar)) && (m_nfiNumberFormatInfo.CurrencyDecimalSeparator[0] != e.KeyChar))
                {
                    e.Handled = true;
                    return;
                }

                TextBox txtValue = sender as TextBox;
                if (txtValue == null)
                    return;

                // Builds the text as it would read after the key: a selection is replaced,
                // otherwise the character goes in at the caret.
                string text = txtValue.Text;
                if (txtValue.SelectionLength != 0)
                    text = txtValue.Text.Remove(txtValue.SelectionStart, txtValue.SelectionLength);

                text = text.Insert(txtValue.SelectionStart, e.KeyChar.ToString());

                float fValue = 0;
                // A result that does not parse is rejected, but the decimal-count check below
                // still runs.
                if (!float.TryParse(text, System.Globalization.NumberStyles.Any, m_nfiNumberFormatInfo, out fValue))
                    e.Handled = true;

                //check if it doesn't have more decimals than allowed
                int iNumberDecimalSeparatorIndex = text.IndexOf(m_nfiNumberFormatInfo.NumberDecimalSeparator, 0);

                // Counts characters after the first decimal separator; in millimetres, typing '4'
                // into '12.3' gives '12.34', two places against one allowed, so the key is
                // dropped.
                if (iNumberDecimalSeparatorIndex >= 0 &&
                    (text.Length - iNumberDecimalSeparatorIndex - 1) > m_iNumberOfDecimalPlaces)
                {
                    e.Handled = true;
                    return;
                }

            }
            else if (char.IsSymbol(e.KeyChar))
                e.Handled = true;
        }

        private void txtValue_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Cleared for the whole update so the Value setter leaves txtValue.Text alone; the
                // finally block restores it even when parsing throws.
                m_bHandleEvents = false;

                // An empty box means zero; otherwise the text is parsed with the culture's format
                // and converted in the reverse direction of SetControlText.
                if (string.IsNullOrEmpty(txtValue.Text))
                    Value = 0;
                else
                    Value = CHelper.Convert(m_muInputMeasureUnits,
                        m_muExternalMeasureUnits, float.Parse(txtValue.Text, m_nfiNumberFormatInfo), m_fDpiToUse);
            }
            catch 
            {
                // Text that fails to parse sets Value to zero, while the box keeps showing that
                // text until focus leaves.
                Value = 0;
            }
            finally
            {
                m_bHandleEvents = true;
            }
        }

        public GraphicsUnit InputMeasureUnits
        {
            get
            {
                return this.m_muInputMeasureUnits;
            }
            set
            {
                SetMeasureUnitsOfControl(value);
            }
        }

        public GraphicsUnit OutMeasureUnits
        {
            get
            {
                return this.m_muExternalMeasureUnits;
            }
            set
            {
                // Changing the output unit does not refresh the text; the next Value change or
                // focus loss does.
                m_muExternalMeasureUnits = value;
            }
        }

        public float DpiToUse
        {
            get
            {
                return m_fDpiToUse;
            }
            set
            {
                m_fDpiToUse = value;
            }
        }

        /// <summary>
        /// The text box fills the width left of the unit label, minus an 8 px gap. With AutoSize,
        /// the control widens so the text box holds a value of two whole digits in the unit's
        /// format.
        /// </summary>
        private void CBaseTextboxControl_Resize(object sender, EventArgs e)
        {
            // With txtValue.Left at 2, a measured "00.0" of 24 px and a 23 px unit label, the
            // minimum width is 2 + 24 + 8 + 23 + 8 = 65.
            int minimumWidth = txtValue.Left + TextRenderer.MeasureText("0" + m_sFormatString, txtValue.Font).Width + 8 + lblMeasureUnits.Width + 8;
            if (this.AutoSize && this.Width < minimumWidth)
                this.Width = minimumWidth;
            this.txtValue.Width = this.Width - lblMeasureUnits.Width - 8;
        }

        private void lblMeasureUnits_Resize(object sender, EventArgs e)
        {
            // Keeps the unit label 4 px from the right edge, then reruns the text box layout,
            // since the text box width depends on the label's width.
            this.lblMeasureUnits.Left = this.Width - lblMeasureUnits.Width - 4;
            CBaseTextboxControl_Resize(txtValue, EventArgs.Empty);
        }

       

        private void lblCaption_Resize(object sender, EventArgs e)
        {
            // Under AutoSize the control widens to fit a wider caption but is never narrowed here.
            if (this.AutoSize)
            {
                if (this.lblCaption.Width > this.Width)
                    this.Width = this.lblCaption.Width;
            }
        }

        private void txtValue_Leave(object sender, EventArgs e)
        {
            // Rewrites the box from Value in the unit's format, so a box emptied or left
            // unparsable shows the zero it was read as.
            this.SetControlText();
        }

        #region IValueProperty Members

        public object ResultValue
        {
            get
            {
                return Value;
            }
            set
            {
                // Only a boxed float is accepted; a boxed double or int is ignored without error.
                if (value.GetType() == typeof(float))
                    Value = (float)value;
            }
        }

        #endregion
    }
}

/*
 * A color picker made of a swatch panel, a color list and a button that opens a full ColorDialog.
 * The list holds the selected color, and its change event repaints the swatch and raises
 * ColorChanged. The dialog's result and the Color property both write into the list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BarcodeConfigurator
{
    public partial class CColorComboControl : UserControl
    {
        public event EventHandler ColorChanged;

        public Color Color
        {
            get 
            {
                return this.cboColorsCombo.SelectedColor;
            }
            set
            {
               this.cboColorsCombo.SelectedColor = value;
            }
        }

        public CColorComboControl() : base()
        {
            InitializeComponent();

            this.cboColorsCombo.SelectedColorChanged += new EventHandler(cboColorsCombo_SelectedColorChanged);
            cboColorsCombo.DropDownWidth = 140;
        }

        public string GetColorName(Color color)
        {
            string colorName = string.Empty;
            try
            {
                // Named colors give their name; others go through ColorConverter with the
                // invariant culture, and any exception leaves an empty string.
                if (color.IsKnownColor || color.IsNamedColor)
                    colorName = color.Name;
                else
                    colorName = new ColorConverter().ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, color);

            }
            catch { }

            return colorName;
        }


        #region Private Methods

        protected virtual void OnColorChanged()
        {
            this.pnlPanel.BackColor = cboColorsCombo.SelectedColor;

            if (this.ColorChanged != null)
                this.ColorChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Control Events

        protected override void OnLayout(LayoutEventArgs e)
        {
            // The button is pinned to the right edge and the list takes what remains after the 22
            // px swatch and 14 px of gaps; at width 167, x is 135 and the list is 99 px wide.
            int x = this.Width - this.btnColorButton.Width;
            this.btnColorButton.Location = new Point(x, 0);


            this.cboColorsCombo.Width = (x - 14) - this.pnlPanel.Width;
        }

        private void cboColorsCombo_SelectedColorChanged(object sender, EventArgs e)
        {
            OnColorChanged();
        }

        private void pnlPanel_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the swatch opens the dialog just as the button does.
            this.btnColorButton.PerformClick();
        }

        private void btnColorButton_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current color; cancelling leaves the selection unchanged.
            m_ColorDialog.Color = this.cboColorsCombo.SelectedColor; 
            
            if (m_ColorDialog.ShowDialog() == DialogResult.OK)
                this.cboColorsCombo.SelectedColor = m_ColorDialog.Color;
        }

        #endregion
    }
}

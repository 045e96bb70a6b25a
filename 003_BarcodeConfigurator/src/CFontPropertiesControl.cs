/*
 * Edits a font, its style flags, a fore color and an antialias flag, and reports changes through
 * three events. Edits to the font list, size list or the four style boxes go through
 * SetBarcodeFont, which builds a Font from the controls, stores it in m_fntFont and raises
 * BarcodeFontChanged. Assigning BarcodeFont runs the other way: PopulateBarcodeFont writes the
 * font into the controls under the m_bFontChanging guard, then calls SetBarcodeFont once. The
 * antialias box and the color combo raise their own events and leave the font alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator
{
    public partial class CFontPropertiesControl : UserControl
    {
        /// <summary>
        /// Localize must follow InitializeComponent, because it writes texts onto the controls that
        /// call creates. Both lists bind plain string arrays, so their Text is the name or size
        /// that SetBarcodeFont reads.
        /// </summary>
        public CFontPropertiesControl()
        {
            InitializeComponent();
            Localize();
            cboFontsList.DataSource = GetFontsList();
            cboFontsSizesList.DataSource = GetSizeList();
        }

        #region Public Events
        public event EventHandler BarcodeAntialiasChanged;
        public event EventHandler BarcodeForeColorChanged;
        public event EventHandler BarcodeFontChanged;
        #endregion

        #region Properties
        public Color BarcodeForeColor
        {
            get { return ccboColorComboControl.Color; }
            set
            {
                if (ccboColorComboControl.Color != value)
                {
                    ccboColorComboControl.Color = value;
                }
            }
        }

        private Font m_fntFont = new Font("Arial", 8);
        public Font BarcodeFont
        {
            get { return m_fntFont; }
            set 
            {
                // A differing value is written into the controls, and PopulateBarcodeFont then
                // rebuilds m_fntFont from them, so the stored font can be a new instance built
                // from the assigned one.
                if (m_fntFont != value)
                {
                    m_fntFont = value;
                    PopulateBarcodeFont();
                }
            }
        }

        /// <summary>
        /// Each style setter writes the box only when the value differs; that write fires its
        /// CheckedChanged handler, which rebuilds the font through SetBarcodeFont.
        /// </summary>
        public bool Bold
        {
            get { return chkBold.Checked; }
            set
            {
                if (chkBold.Checked != value)
                {
                    chkBold.Checked = value;
                }
            }
        }

        public bool Strikeout
        {
            get { return chkStrikeout.Checked; }
            set
            {
                if (chkStrikeout.Checked != value)
                {
                    chkStrikeout.Checked = value;
                }
            }
        }

        /// <summary>
        /// Unlike the style flags, a write here raises BarcodeAntialiasChanged through
        /// chkAntiAlias_CheckedChanged and does not touch the font.
        /// </summary>
        public bool AntiAlias
        {
            get { return chkAntiAlias.Checked; }
            set
            {
                if (chkAntiAlias.Checked != value)
                {
                    chkAntiAlias.Checked = value;
                }
            }
        }

        public bool Italic
        {
            get { return chkItalic.Checked; }
            set
            {
                if (chkItalic.Checked != value)
                {
                    chkItalic.Checked = value;
                }
            }
        }

        public bool Underline
        {
            get { return chkUnderline.Checked; }
            set
            {
                if (chkUnderline.Checked != value)
                {
                    chkUnderline.Checked = value;
                }
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// With no subscribers the event field is null and nothing is called.
        /// </summary>
        protected virtual void OnBarcodeAntialiasChanged(EventArgs e)
        {
            if (BarcodeAntialiasChanged != null)
                BarcodeAntialiasChanged(this, e);
        }

        protected virtual void OnBarcodeFontChanged(EventArgs e)
        {
            if (BarcodeFontChanged != null)
                BarcodeFontChanged(this, e);
        }

        protected virtual void OnBarcodeForeColorChanged(EventArgs e)
        {
            if (BarcodeForeColorChanged != null)
                BarcodeForeColorChanged(this, e);
        }
        #endregion

        #region Private Methods

        private static string[] GetFontsList()
        {
            System.Drawing.Text.InstalledFontCollection dbgInstalledFonts = new System.Drawing.Text.InstalledFontCollection();

            // The array gets one slot per family and is filled from index 0 with kept names only,
            // then trimmed to i; for example, 5 families of which 1 lacks Regular give 5 slots cut
            // to 4.
            string[] retValue = new string[dbgInstalledFonts.Families.GetLength(0)];
            int i = 0;
            foreach (FontFamily ff in dbgInstalledFonts.Families)
            {
                if (ff.IsStyleAvailable(FontStyle.Regular))
                {
                    retValue[i] = ff.Name;
                    i++;
                }
            }
            Array.Resize(ref retValue, i);
            return retValue;
        }

        private static string[] GetSizeList()
        {
            return new string[] { "6", "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };
        }

        private void Localize()
        {
            lblFontName.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_FontName;
            lblSize.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_Size;
            gbxStyle.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_Style;
            chkBold.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_StyleBold;
            chkItalic.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_StyleItalic;
            chkStrikeout.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_StyleStrikeout;
            chkUnderline.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_StyleUnderline;
            chkAntiAlias.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_StyleAntialiasedText;
            lblFontColor.Text = CBarcodeConfigurationLocalizer.CFontPropertiesControl_FontColor;
        }


        /// <summary>
        /// True only while PopulateBarcodeFont writes into the controls; SetBarcodeFont then
        /// returns at once, so the handlers fired by each write do not rebuild the font from a
        /// half-updated set of controls.
        /// </summary>
        private bool m_bFontChanging = false;

        private void SetBarcodeFont()
        {
            if (m_bFontChanging)
                return;

            // Any exception, such as a size text that does not parse or a font that cannot be
            // built, is swallowed by the empty catch: m_fntFont keeps its old value and no event
            // is raised.
            try
            {
                Font newBarcodeFont;

                // Styles combine as flags: with Bold and Italic checked, style becomes Bold |
                // Italic; with none checked it stays Regular.
                FontStyle style = FontStyle.Regular;
                if (chkBold.Checked)
                    style = FontStyle.Bold;

                if (chkItalic.Checked)
                    style |= FontStyle.Italic;

                if (chkUnderline.Checked)
                    style |= FontStyle.Underline;

                if (chkStrikeout.Checked)
                    style |= FontStyle.Strikeout;

                // An empty size text falls back to 8 points; otherwise "12" parses to 12f, using
                // the current culture.
                if (cboFontsSizesList.Text == "")
                {
                    newBarcodeFont = new Font(cboFontsList.Text, 8, style);
                }
                else
                {
                    newBarcodeFont = new Font(cboFontsList.Text,
                                              Single.Parse(cboFontsSizesList.Text),
                                              style);
                }

                if (newBarcodeFont != m_fntFont)
                {
                    m_fntFont = newBarcodeFont;
                    OnBarcodeFontChanged(System.EventArgs.Empty);
                }
            }
            catch
            {
            }
        }


        private void PopulateBarcodeFont()
        {
            try
            {
                // The guard is cleared in finally, so an exception while writing cannot leave
                // SetBarcodeFont returning early for later edits.
                m_bFontChanging = true;
                cboFontsList.Text = this.m_fntFont.Name;
                Single dbgFontSize = this.m_fntFont.Size;
                // The size is written in the current culture's format, so 8.25 shows as "8.25", a
                // value not in the size list, and SetBarcodeFont parses that text back.
                cboFontsSizesList.Text = dbgFontSize.ToString();

                chkBold.Checked = m_fntFont.Bold;
                chkItalic.Checked = m_fntFont.Italic;
                chkStrikeout.Checked = m_fntFont.Strikeout;
                chkUnderline.Checked = m_fntFont.Underline;

            }
            finally
            {
                m_bFontChanging = false;
            }

            // Runs once with the guard off, so m_fntFont is rebuilt from the combined control
            // state and one BarcodeFontChanged covers the whole batch.
            SetBarcodeFont();

        }

        private void chkAntiAlias_CheckedChanged(object sender, System.EventArgs e)
        {
            OnBarcodeAntialiasChanged(e);
        }

        private void ccboColorComboControl_ColorChanged(object sender, System.EventArgs e)
        {
            OnBarcodeForeColorChanged(e);
        }

        private void chkUnderline_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        private void ccboColorComboControl_TextChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        private void chkItalic_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        private void cboFontsList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        private void chkBold_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        private void cboFontsSizesList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        private void chkStrikeout_CheckedChanged(object sender, System.EventArgs e)
        {
            this.SetBarcodeFont();
        }

        #endregion

    }
}

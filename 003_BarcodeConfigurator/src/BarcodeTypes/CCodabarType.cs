/*
 * Produces the Codabar settings UI from three groups. The main-dimensions group holds bar height,
 * width and ratio plus the start and stop characters, a check-box group holds the start/stop and
 * checksum display options, and a quiet-zones group follows. SetValues fills the controls from a
 * dictionary and AddTypeProperties collects their values into one; each passes the same dictionary
 * to all three groups in turn. Both methods dereference the three fields that
 * CreateBarcodeControls assigns, so that method must be called before either of them.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    /// <summary>
    /// Links the class to Symbology.Codabar, the same value that BarcodeType returns, and gives it
    /// a sample data string.
    /// </summary>
    [CBarcodeType(Symbology.Codabar)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CCodabarType : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.Codabar; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // A new list is made on each call, so a repeated call drops the controls built before
            // instead of adding to them.
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            m_mdMainDimensions.AddValueboxControl("BarHeight", CBarcodeConfigurationLocalizer.ControlCaptionBarHeight, new Size(88, 44), dummyBarcode.BarHeight);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(88, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);
            // The start and stop characters both use the CodabarStartStopChar enum, so each
            // combobox is typed on it; both get a 77-wide size, narrower than the 88 used for the
            // other fields.
            m_mdMainDimensions.AddComboboxControl<CodabarStartStopChar>("CodabarStartChar", CBarcodeConfigurationLocalizer.ControlCaptionStartChar, new Size(77, 44), dummyBarcode.CodabarStartChar);
            m_mdMainDimensions.AddComboboxControl<CodabarStartStopChar>("CodabarStopChar", CBarcodeConfigurationLocalizer.ControlCaptionStopChar, new Size(77, 44), dummyBarcode.CodabarStopChar);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);


            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // Here the caption comes first and the key second, the reverse of the
            // AddValueboxControl argument order. The key matches the dummy barcode property that
            // sets the box's initial checked state.
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.DisplayStartAndStopChars, "DisplayStartStopChar", dummyBarcode.DisplayStartStopChar);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionAddChecksum, "AddChecksum", dummyBarcode.AddChecksum);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.DisplayChecksum, "DisplayChecksum", dummyBarcode.DisplayChecksum);            

            // The check boxes sit between main dimensions and quiet zones in the Controls list.
            this.Controls.Add(m_cbcCheckBoxes);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
            m_cbcCheckBoxes.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
            m_cbcCheckBoxes.GetValues(propertiesCollection);
        }

        #endregion IBarcodeType interface implementation
    }
}

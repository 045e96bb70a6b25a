/*
 * Builds the editing controls for Compact PDF417 settings and exchanges their values with a
 * string-keyed dictionary. CreateBarcodeControls creates two panels, both seeded from the dummy
 * BarcodeProfessional passed in. One panel mixes value boxes, integer and float spinners and enum
 * comboboxes. The other covers quiet zones. SetValues and AddTypeProperties delegate to those two
 * panels in turn, so CreateBarcodeControls has to be called before either of them.
 */
using System.Collections.Generic;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Windows.Forms;
using System.Drawing;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeType(Neodynamic.WinControls.BarcodeProfessional.Symbology.CompactPdf417), CBarcodeTypeDummyValue("1234567890")]
    public class CCompactPdf417Type : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;

        public override Symbology BarcodeType
        {
            get { return Symbology.CompactPdf417; }
        }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // The list is replaced on every call, so a rebuild starts from an empty list rather
            // than adding to the old controls.
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            // Bar ratio, columns and rows use integer spinners, and aspect ratio below uses a
            // float spinner. Their trailing four arguments differ: 0, 1, 1, 100 here, 0, 1, 0, 30
            // for columns and 2, 0.1f, 0.0f, 1.0f for aspect ratio.
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(70, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);
            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417Columns", CBarcodeConfigurationLocalizer.ControlCaptionPdf417Columns, new Size(80, 44), dummyBarcode.Pdf417Columns, 0, 1, 0, 30);
            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417Rows", CBarcodeConfigurationLocalizer.ControlCaptionPdf417Rows, new Size(80, 44), dummyBarcode.Pdf417Rows, 0, 1, 0, 90);
            // The enum type is passed as the generic argument, and the dummy barcode's current
            // value seeds the combobox. The compaction combobox below follows the same pattern.
            m_mdMainDimensions.AddComboboxControl<Pdf417ErrorCorrection>("Pdf417ErrorCorrectionLevel", CBarcodeConfigurationLocalizer.ControlCaptionPdf417ErrorCorrectionLevel, new Size(88, 44), dummyBarcode.Pdf417ErrorCorrectionLevel);
            m_mdMainDimensions.AddComboboxControl<Pdf417CompactionType>("Pdf417CompactionType", CBarcodeConfigurationLocalizer.ControlCaptionPdf417CompactionType, new Size(88, 44), dummyBarcode.Pdf417CompactionType);
            m_mdMainDimensions.AddNumericUpDownControl<float>("Pdf417AspectRatio", CBarcodeConfigurationLocalizer.ControlCaptionPdf417AspectRatio, new Size(80, 44), dummyBarcode.Pdf417AspectRatio, 2, 0.1f, 0.0f, 1.0f);
            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_mdMainDimensions);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
        }


        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            // Both panels receive the same dictionary owned by the caller. The method itself
            // returns nothing.
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
        }
    }
}

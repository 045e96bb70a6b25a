/*
 * Builds the editing controls for MicroPDF417 settings and exchanges their values with a
 * string-keyed dictionary. CreateBarcodeControls creates two panels seeded from the dummy
 * BarcodeProfessional. The dimensions panel mixes a value box, integer spinners, an enum combobox
 * and a file-id textbox. The second panel covers quiet zones. SetValues and AddTypeProperties
 * delegate to those two panels and need CreateBarcodeControls to have run first, or they throw
 * NullReferenceException.
 */
using System.Collections.Generic;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Windows.Forms;
using System.Drawing;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeTypeDummyValue("1234567890")]
    public class CMicroPdf417Type : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;

        public override Symbology BarcodeType
        {
            get { return Symbology.MicroPdf417; }
        }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // The list is rebuilt from empty on each call, so repeated calls do not accumulate
            // controls.
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(70, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);
            // MicroPdf417Version is the generic argument, and the dummy barcode's current version
            // seeds the combobox.
            m_mdMainDimensions.AddComboboxControl<MicroPdf417Version>("MicroPdf417Version", CBarcodeConfigurationLocalizer.ControlCaptionMicroPdf417Version, new Size(88, 44), dummyBarcode.MicroPdf417Version);
            // This is the only textbox among these controls. ValidateFileIDText is passed with it
            // as a method group.
            m_mdMainDimensions.AddTextboxControl("Pdf417FileId", CBarcodeConfigurationLocalizer.ControlCaptionPdf417FileId, new Size(88, 44), dummyBarcode.Pdf417FileId, ValidateFileIDText);
            // Count runs from 1 to 99999 and index from 0 to 99998, so the index's upper bound
            // stays one below the count's.
            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417SegmentCount", CBarcodeConfigurationLocalizer.ControlCaptionPdf417SegmentCount, new Size(70, 44), dummyBarcode.Pdf417SegmentCount, 0, 1, 1, 99999);
            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417SegmentIndex", CBarcodeConfigurationLocalizer.ControlCaptionPdf417SegmentIndex, new Size(70, 44), dummyBarcode.Pdf417SegmentIndex, 0, 1, 0, 99998);
            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_mdMainDimensions);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // Quiet zones are filled before the dimensions panel here, the reverse of the order
            // used in AddTypeProperties.
            m_qzQuietZones.SetValues(valuesList);
            m_mdMainDimensions.SetValues(valuesList);
        }


        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
        }
    }
}

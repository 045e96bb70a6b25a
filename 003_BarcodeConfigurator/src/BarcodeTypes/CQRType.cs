/*
 * Builds the QR Code settings UI: a main-dimensions group with bar width and ratio, a check-box
 * group with no boxes in it, and quiet zones, seeded from the dummy BarcodeProfessional. SetValues
 * and AddTypeProperties forward a dictionary to the three groups, either to set their values or to
 * collect them. Both rely on the fields that CreateBarcodeControls assigns, so it must be called
 * first.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    /// <summary>
    /// Ties the class to Symbology.QRCode with a sample data string; BarcodeType returns the same
    /// value.
    /// </summary>
    [CBarcodeType(Symbology.QRCode)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CQRType : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.QRCode; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);

            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            // The ratio control gets a 70-wide size, narrower than the 88 given to bar width.
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(70, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);
            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);



            // No AddCheckBox calls follow, so this group has no boxes, but it is still added to
            // Controls and is still passed to SetValues and AddTypeProperties.
            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_cbcCheckBoxes);



            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);

            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // SetValues updates quiet zones before main dimensions, while AddTypeProperties reads
            // main dimensions first.
            m_qzQuietZones.SetValues(valuesList);
            m_mdMainDimensions.SetValues(valuesList);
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

/*
 * Builds the POSTNET settings UI: bar width and ratio, separate tall-bar and short-bar heights,
 * checksum check boxes, and quiet zones. The controls go into the Controls list in that order,
 * each seeded from the dummy BarcodeProfessional. SetValues passes a dictionary to the three
 * groups to set their values, and AddTypeProperties has them write their values into a dictionary.
 * Both need CreateBarcodeControls to have assigned the fields first.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    /// <summary>
    /// Associates the class with Symbology.POSTNET and a sample data string; BarcodeType returns
    /// the same enum.
    /// </summary>
    [CBarcodeType(Symbology.POSTNET)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CPostnetType : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.POSTNET; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // Every call starts from an empty list, so the groups built by an earlier call are no
            // longer in Controls.
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(88, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);
            // Two value boxes for tall and short bar heights replace the single BarHeight field
            // that the 2 of 5 types use.
            m_mdMainDimensions.AddValueboxControl("PostnetHeightTallBar", CBarcodeConfigurationLocalizer.ControlCaptionTallBarsHeight, new Size(88, 44), dummyBarcode.PostnetHeightTallBar);
            m_mdMainDimensions.AddValueboxControl("PostnetHeightShortBar", CBarcodeConfigurationLocalizer.ControlCaptionShortBarsHeight, new Size(88, 44), dummyBarcode.PostnetHeightShortBar);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);

            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // AddChecksum and DisplayChecksum each get their own box, named after the dummy
            // barcode property that gives its start state.
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionAddChecksum, "AddChecksum", dummyBarcode.AddChecksum);

            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.DisplayChecksum, "DisplayChecksum", dummyBarcode.DisplayChecksum);            

            this.Controls.Add(m_cbcCheckBoxes);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // The dictionary goes to main dimensions, then quiet zones, then check boxes, the same
            // order AddTypeProperties uses.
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

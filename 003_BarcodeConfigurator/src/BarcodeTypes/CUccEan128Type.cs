/*
 * Builds the UCC/EAN-128 settings UI from three groups: main dimensions for bar height and width,
 * a bearer-bar group, and quiet zones, added to Controls in that order and seeded from the dummy
 * BarcodeProfessional. This type has no check-box group. SetValues writes a dictionary into the
 * three groups and AddTypeProperties reads them back, both through fields set by
 * CreateBarcodeControls, which must therefore run first.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    /// <summary>
    /// Maps the class to Symbology.UCCEAN128 with a sample data string, matching what BarcodeType
    /// returns.
    /// </summary>
    [CBarcodeType(Symbology.UCCEAN128)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CUccEan128Type : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CBearerBar m_bbBearerBar;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.UCCEAN128; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            // Unlike the 2 of 5 types, this group has no BarRatio control, only height and width
            // value boxes.
            m_mdMainDimensions.AddValueboxControl("BarHeight", CBarcodeConfigurationLocalizer.ControlCaptionBarHeight, new Size(88, 44), dummyBarcode.BarHeight);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);

            // The bearer-bar group is built from the dummy barcode's starting style and width in
            // the current measurement unit.
            m_bbBearerBar = new CBearerBar(measureUntits, dummyBarcode.BearerBarStyle, dummyBarcode.BearerBarWidth);
            m_bbBearerBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_bbBearerBar);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // Each group receives the same dictionary in turn: main dimensions, quiet zones, then
            // bearer bar.
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
            m_bbBearerBar.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
            m_bbBearerBar.GetValues(propertiesCollection);
        }

        #endregion IBarcodeType interface implementation
    }
}

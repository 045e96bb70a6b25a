/*
 * Creates the Interleaved 2 of 5 configuration controls. A main-dimensions group for bar height,
 * width and ratio comes first, then a bearer-bar group, then checksum check boxes, then quiet
 * zones. Each group starts from the values of a dummy BarcodeProfessional. Afterwards SetValues
 * writes a dictionary into every group and AddTypeProperties copies every group's values out, in
 * both cases through fields that exist only after CreateBarcodeControls has run.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    /// <summary>
    /// Binds the class to Symbology.Interleaved2of5 with a sample data string; BarcodeType reports
    /// the same value.
    /// </summary>
    [CBarcodeType(Symbology.Interleaved2of5)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CIterleaved2of5Type : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        /// <summary>
        /// Bearer-bar group, built from the dummy barcode's BearerBarStyle and BearerBarWidth.
        /// </summary>
        private CBearerBar m_bbBearerBar;
        private CCheckBoxesControl m_cbcCheckBoxes;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.Interleaved2of5; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // Controls is set to a new list here, so only controls from the latest call remain in
            // it.
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            m_mdMainDimensions.AddValueboxControl("BarHeight", CBarcodeConfigurationLocalizer.ControlCaptionBarHeight, new Size(88, 44), dummyBarcode.BarHeight);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            // BarRatio is the only numeric up-down in this group and is typed as int; bar height
            // and width are value boxes.
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(88, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);

            m_bbBearerBar = new CBearerBar(measureUntits, dummyBarcode.BearerBarStyle, dummyBarcode.BearerBarWidth);
            m_bbBearerBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_bbBearerBar);

            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // Each check box is keyed by the name of the BarcodeProfessional property that gives
            // its initial state.
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionAddChecksum, "AddChecksum", dummyBarcode.AddChecksum);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.DisplayChecksum, "DisplayChecksum", dummyBarcode.DisplayChecksum);            

            this.Controls.Add(m_cbcCheckBoxes);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
            // The order of the calls, main dimensions, quiet zones, bearer bar, check boxes, is
            // the same in SetValues and AddTypeProperties.
            m_bbBearerBar.SetValues(valuesList);
            m_cbcCheckBoxes.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
            m_bbBearerBar.GetValues(propertiesCollection);
            m_cbcCheckBoxes.GetValues(propertiesCollection);
        }

        #endregion IBarcodeType interface implementation
    }
}

/*
 * Builds the Industrial 2 of 5 settings UI from four groups and adds them to Controls in this
 * order: main dimensions for bar height, width and ratio, a bearer-bar group, checksum check
 * boxes, and quiet zones. SetValues fans one dictionary out to all four groups, and
 * AddTypeProperties gathers their values into another. Both work through the fields assigned in
 * CreateBarcodeControls, and calling either before it throws a NullReferenceException.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeType(Symbology.Industrial2of5)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CIndustrial2of5Type : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        /// <summary>
        /// Holds the bearer-bar group, which this type has in addition to the groups that every
        /// type here shares.
        /// </summary>
        private CBearerBar m_bbBearerBar;
        private CCheckBoxesControl m_cbcCheckBoxes;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.Industrial2of5; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            // Bar height and bar width are value boxes built with the measurement unit passed to
            // CMainDimensions, while BarRatio below is an int numeric up-down.
            m_mdMainDimensions.AddValueboxControl("BarHeight", CBarcodeConfigurationLocalizer.ControlCaptionBarHeight, new Size(88, 44), dummyBarcode.BarHeight);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(88, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);

            // Like the other sized groups, the bearer-bar group takes the measurement unit, and it
            // also takes the dummy barcode's starting style and width.
            m_bbBearerBar = new CBearerBar(measureUntits, dummyBarcode.BearerBarStyle, dummyBarcode.BearerBarWidth);
            m_bbBearerBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_bbBearerBar);

            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // AddChecksum and DisplayChecksum are separate keys with separate boxes, so adding a
            // checksum and showing it are set on their own.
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
            // The bearer-bar group gets the dictionary between quiet zones and check boxes, the
            // same place it has in AddTypeProperties.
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

/*
 * Builds the settings controls for the Australia Post barcode type and moves values between them
 * and string-keyed property dictionaries. CreateBarcodeControls must run first: it creates a
 * main-dimensions panel with three value boxes keyed by barcode property names, plus a quiet-zones
 * control, all seeded from a dummy barcode's current values. SetValues and AddTypeProperties then
 * hand the same dictionary to both controls in turn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Neodynamic.WinControls.BarcodeProfessional;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeType(Symbology.AustraliaPost)]
    [CBarcodeTypeDummyValue("1139987520")]
    public class CAustraliaPostType : CBarcodeTypeBase
    {
        #region Properties
        public override Symbology BarcodeType
        {
            get { return Symbology.AustraliaPost; }
        }
        #endregion

        #region Methods
        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // Each call replaces the control list and both fields, so controls from an earlier
            // call are no longer listed or referenced here.
            Controls = new List<Control>();
            m_mdMainDimensions = new CMainDimensions(measureUntits);
            m_mdMainDimensions.AddValueboxControl("Postal4StateTrackerBarHeight", CBarcodeConfigurationLocalizer.ControlCaptionTrackerBarsHeight, new Size(88, 44), dummyBarcode.Postal4StateTrackerBarHeight);
            m_mdMainDimensions.AddValueboxControl("Postal4StateTrackerBarWidth", CBarcodeConfigurationLocalizer.ControlCaptionTrackerBarWidth, new Size(88, 44), dummyBarcode.Postal4StateTrackerBarWidth);
            m_mdMainDimensions.AddValueboxControl("Postal4StateBarsSpacing", CBarcodeConfigurationLocalizer.BarsSpacing, new Size(88, 44), dummyBarcode.Postal4StateBarsSpacing);
            Controls.Add(m_mdMainDimensions);

            // Takes the dummy barcode's quiet zone width and top and bottom margins, in the same
            // measure units as the dimensions panel.
            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_qzQuietZones);
        }

        /// <summary>
        /// Needs CreateBarcodeControls to have run first, or both fields are still null when
        /// dereferenced.
        /// </summary>
        public override void SetValues(Dictionary<String, Object> valuesList)
        {
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<String, Object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
        }
        #endregion

        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
    }
}

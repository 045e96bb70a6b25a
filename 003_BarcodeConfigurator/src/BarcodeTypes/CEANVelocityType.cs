/*
 * Builds the editing controls for EAN Velocity settings and exchanges their values with a
 * string-keyed dictionary. CreateBarcodeControls builds four panels, each seeded from the dummy
 * BarcodeProfessional: bar dimensions including guard bar height, checkboxes for guard bar and
 * light margin indicator, the EAN/UPC supplement, and quiet zones. SetValues and AddTypeProperties
 * then pass the caller's dictionary to the four panels in a fixed order. Both rely on fields
 * assigned only in CreateBarcodeControls, so it must be called first or they throw
 * NullReferenceException.
 */
using System.Windows.Forms;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeType(Neodynamic.WinControls.BarcodeProfessional.Symbology.EanVelocity), CBarcodeTypeDummyValue("123456")]
    public class CEANVelocityType : CBarcodeTypeBase
    {
        /// <summary>
        /// The panel fields hold no value until CreateBarcodeControls runs, and they are replaced
        /// each time it runs again.
        /// </summary>
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;
        private CSupplementControl m_cscSupplementControl;

        public override Symbology BarcodeType
        {
            get { return Symbology.EanVelocity; }
        }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // The list is reassigned on every call, so a rebuild never appends to controls from an
            // earlier call.
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            // Each key string is identical to the name of the dummyBarcode property passed as the
            // starting value.
            m_mdMainDimensions.AddValueboxControl("BarHeight", CBarcodeConfigurationLocalizer.ControlCaptionBarHeight, new Size(88, 44), dummyBarcode.BarHeight);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            m_mdMainDimensions.AddValueboxControl("GuardBarHeight", CBarcodeConfigurationLocalizer.ControlCaptionGuardBarHeight, new Size(88, 44), dummyBarcode.GuardBarHeight);
            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_mdMainDimensions);

            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionGuardBar, "GuardBar", dummyBarcode.GuardBar);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionDisplayLightMarginIndicator, "DisplayLightMarginIndicator", dummyBarcode.DisplayLightMarginIndicator);
            Controls.Add(m_cbcCheckBoxes);


            // Unlike the other panels, the supplement panel takes its starting values through the
            // constructor, together with measureUntits.
            m_cscSupplementControl = new CSupplementControl(measureUntits, dummyBarcode.EanUpcSupplement, dummyBarcode.EanUpcSupplementCode, dummyBarcode.EanUpcSupplementSeparation, dummyBarcode.EanUpcSupplementTopMargin);
            m_cscSupplementControl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_cscSupplementControl);


            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_qzQuietZones);

        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // Quiet zones are handled second, not last as in creation. AddTypeProperties repeats
            // this same order.
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
            m_cbcCheckBoxes.SetValues(valuesList);
            m_cscSupplementControl.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
            m_cbcCheckBoxes.GetValues(propertiesCollection);
            m_cscSupplementControl.GetValues(propertiesCollection);
        }
    }
}

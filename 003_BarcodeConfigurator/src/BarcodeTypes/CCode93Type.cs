/*
 * Builds the editing controls for Code 93 barcode settings and moves their values to and from a
 * string-keyed dictionary. CreateBarcodeControls fills the Controls list with three panels: bar
 * dimensions, checkboxes and quiet zones. Each panel starts from the current values of the dummy
 * BarcodeProfessional it is given. SetValues pushes dictionary values into those panels, and
 * AddTypeProperties collects values from them. Both later methods use fields that only
 * CreateBarcodeControls assigns, so calling them first throws NullReferenceException.
 */
using System.Collections.Generic;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Windows.Forms;
using System.Drawing;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeType(Neodynamic.WinControls.BarcodeProfessional.Symbology.Code93), CBarcodeTypeDummyValue("1234567890")]
    public class CCode93Type : CBarcodeTypeBase
    {
        /// <summary>
        /// These panel fields are null until CreateBarcodeControls runs, and they are replaced each
        /// time it runs again.
        /// </summary>
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;

        public override Symbology BarcodeType
        {
            get { return Symbology.Code93; }
        }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // Because a new list is assigned on every call, rebuilding drops the earlier controls
            // from Controls instead of appending duplicates.
            Controls = new List<Control>();
            m_mdMainDimensions = new CMainDimensions(measureUntits);

            // Each key string is the same as the dummyBarcode property whose current value seeds
            // the box.
            m_mdMainDimensions.AddValueboxControl("BarHeight", CBarcodeConfigurationLocalizer.ControlCaptionBarHeight, new Size(88, 44), dummyBarcode.BarHeight);
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);
            Controls.Add(m_mdMainDimensions);


            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // The checkbox panel is the only one built without measureUntits. Each box is keyed by
            // the name of the dummyBarcode property that supplies its starting state.
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionUseExtendedVersion, "Extended", dummyBarcode.Extended);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.DisplayStartAndStopChars, "DisplayStartStopChar", dummyBarcode.DisplayStartStopChar);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionAddChecksum, "AddChecksum", dummyBarcode.AddChecksum);
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.DisplayChecksum, "DisplayChecksum", dummyBarcode.DisplayChecksum);
            Controls.Add(m_cbcCheckBoxes);


            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // The panels are filled in the same order in which they were created.
            m_mdMainDimensions.SetValues(valuesList);
            m_cbcCheckBoxes.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_cbcCheckBoxes.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
        }
    }
}

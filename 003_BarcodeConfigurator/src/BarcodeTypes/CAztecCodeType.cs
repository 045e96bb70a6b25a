/*
 * Builds the Aztec Code settings panel and moves values between it and a string-keyed dictionary.
 * CreateBarcodeControls fills the Controls list with a main-dimensions group and a quiet-zones
 * group, and seeds each field from the matching property of the dummy BarcodeProfessional.
 * SetValues pushes a dictionary into both groups, and AddTypeProperties reads their values back
 * into one. Both methods use the fields that CreateBarcodeControls assigns, so it must run first
 * or they throw a NullReferenceException.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    /// <summary>
    /// These attributes tie the class to Symbology.AztecCode and give it a sample data string;
    /// BarcodeType below returns the same enum value.
    /// </summary>
    [CBarcodeType(Symbology.AztecCode)]
    [CBarcodeTypeDummyValue("1139987520")]
    public class CAztecCodeType : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.AztecCode; } }

        /// <summary>
        /// Each call replaces Controls with a fresh list and builds both groups again, so the
        /// fields point at the controls in the latest list.
        /// </summary>
        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            Controls = new List<Control>();
            m_mdMainDimensions = new CMainDimensions(measureUntits);
            // Each field name string is the same as the BarcodeProfessional property that supplies
            // its starting value, here AztecCodeModuleSize.
            m_mdMainDimensions.AddValueboxControl("AztecCodeModuleSize", CBarcodeConfigurationLocalizer.ControlCaptionModuleSize, new Size(88, 44), dummyBarcode.AztecCodeModuleSize);
            m_mdMainDimensions.AddNumericUpDownControl<int>("AztecCodeErrorCorrection", CBarcodeConfigurationLocalizer.ControlCaptionErrorCorrection, new Size(88, 44), dummyBarcode.AztecCodeErrorCorrection, 0, 1, 5, 95);
            m_mdMainDimensions.AddComboboxControl<AztecCodeFormat>("AztecCodeFormat", CBarcodeConfigurationLocalizer.ControlCaptionFormat, new Size(88, 44), dummyBarcode.AztecCodeFormat);
            m_mdMainDimensions.AddNumericUpDownControl<int>("AztecCodeRune", CBarcodeConfigurationLocalizer.ControlCaptionAztecCodeRune, new Size(88, 44), dummyBarcode.AztecCodeRune, 0, 1, 0, 255);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            // Main dimensions are added first and quiet zones second, and the Controls list holds
            // them in that order.
            this.Controls.Add(m_mdMainDimensions);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            m_mdMainDimensions.SetValues(valuesList);
            m_qzQuietZones.SetValues(valuesList);
        }

        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
        }

        #endregion IBarcodeType interface implementation
    }
}

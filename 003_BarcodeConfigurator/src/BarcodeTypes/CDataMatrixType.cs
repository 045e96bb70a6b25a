/*
 * Builds the Data Matrix settings panel. Module size, encoding and format go in a main-dimensions
 * group, a single tilde-processing check box follows, and the quiet zones come last, all seeded
 * from a dummy BarcodeProfessional. SetValues and AddTypeProperties hand the same dictionary to
 * the three groups one after another, either filling the controls or collecting their values. They
 * use fields that only CreateBarcodeControls sets, so it has to be called first.
 */
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator.BarcodeTypes
{
    [CBarcodeType(Symbology.DataMatrix)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CDataMatrixType : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;

        #region IBarcodeType interface implementation

        public override Symbology BarcodeType { get { return Symbology.DataMatrix; } }

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            Controls = new List<Control>();

            m_mdMainDimensions = new CMainDimensions(measureUntits);
            // Module size is a value box, while encoding and format are comboboxes typed on the
            // DataMatrixEncoding and DataMatrixFormat enums.
            m_mdMainDimensions.AddValueboxControl("DataMatrixModuleSize", CBarcodeConfigurationLocalizer.ControlCaptionModuleSize, new Size(88, 44), dummyBarcode.DataMatrixModuleSize);
            m_mdMainDimensions.AddComboboxControl<DataMatrixEncoding>("DataMatrixEncoding", CBarcodeConfigurationLocalizer.ControlCaptionEncoding, new Size(88, 44), dummyBarcode.DataMatrixEncoding);
            m_mdMainDimensions.AddComboboxControl<DataMatrixFormat>("DataMatrixFormat", CBarcodeConfigurationLocalizer.ControlCaptionFormat, new Size(88, 44), dummyBarcode.DataMatrixFormat);

            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_mdMainDimensions);


            // This check-box group holds one entry, keyed "DataMatrixProcessTilde" to match the
            // dummy barcode property that gives its starting state.
            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionProcessTilde, "DataMatrixProcessTilde", dummyBarcode.DataMatrixProcessTilde);            

            this.Controls.Add(m_cbcCheckBoxes);

            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            this.Controls.Add(m_qzQuietZones);
        }

        public override void SetValues(Dictionary<string, object> valuesList)
        {
            // Main dimensions, quiet zones and check boxes are updated in this order, and
            // AddTypeProperties reads them in the same order.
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

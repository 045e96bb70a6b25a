/*
 * Builds the WinForms editors for a plain PDF417 barcode and moves values between them and a
 * shared name-to-value dictionary. CreateBarcodeControls creates three panels seeded from the
 * dummy barcode and keeps them in fields. SetValues loads a dictionary into them, and
 * AddTypeProperties writes their values back. Both later methods depend on those fields, so
 * CreateBarcodeControls must be called first. The editor set matches the Macro PDF417 type without
 * its file ID and segment fields.
 */
using Neodynamic.WinControls.BarcodeProfessional;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
    #region CPdf417Type

    /// <summary>
    /// Keep this attribute's symbology equal to the value BarcodeType returns.
    /// </summary>
    [CBarcodeType(Symbology.Pdf417)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CPdf417Type : CBarcodeTypeBase
    {
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;
        #region Properties
        #region Type
        /// <summary>
        /// Barcode symbology type
        /// </summary>
        /// <returns>Barcode symbology type</returns>
        public override Symbology BarcodeType { get { return Symbology.Pdf417; } }
        #endregion

        #endregion

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // Replaces the list and the panels on every call, and the fields then point only at
            // the newest panels.
            Controls = new List<Control>();
            m_mdMainDimensions = new CMainDimensions(measureUntits);

            // Each literal key equals the BarcodeProfessional property that supplies the starting
            // value, and it is the key expected in the value dictionaries.
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);

            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(70, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);

            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417Columns", CBarcodeConfigurationLocalizer.ControlCaptionPdf417Columns, new Size(80, 44), dummyBarcode.Pdf417Columns, 0, 1, 0, 30);

            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417Rows", CBarcodeConfigurationLocalizer.ControlCaptionPdf417Rows, new Size(80, 44), dummyBarcode.Pdf417Rows, 0, 1, 0, 90);

            m_mdMainDimensions.AddComboboxControl<Pdf417ErrorCorrection>("Pdf417ErrorCorrectionLevel", CBarcodeConfigurationLocalizer.ControlCaptionPdf417ErrorCorrectionLevel, new Size(88, 44), dummyBarcode.Pdf417ErrorCorrectionLevel);

            m_mdMainDimensions.AddComboboxControl<Pdf417CompactionType>("Pdf417CompactionType", CBarcodeConfigurationLocalizer.ControlCaptionPdf417CompactionType, new Size(88, 44), dummyBarcode.Pdf417CompactionType);

            m_mdMainDimensions.AddNumericUpDownControl<float>("Pdf417AspectRatio", CBarcodeConfigurationLocalizer.ControlCaptionPdf417AspectRatio, new Size(80, 44), dummyBarcode.Pdf417AspectRatio, 2, 0.1f, 0.0f, 1.0f);
            //
            // Anchoring
            //
            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_mdMainDimensions);
            // 
            // PDF417 truncated checkbox
            //
            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            m_cbcCheckBoxes.AddCheckBox(CBarcodeConfigurationLocalizer.ControlCaptionPdf417Truncated, nameof(BarcodeProfessional.Pdf417Truncated), dummyBarcode.Pdf417Truncated);
            Controls.Add(m_cbcCheckBoxes);
            //
            // Quiet Zones Control
            //
            m_qzQuietZones = new CQuietZonesControl(measureUntits, dummyBarcode.QuietZoneWidth, dummyBarcode.TopMargin, dummyBarcode.BottomMargin);
            m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(m_qzQuietZones);
        }

        /// <summary>
        /// Uses the panel fields directly, so a call before CreateBarcodeControls throws
        /// NullReferenceException.
        /// </summary>
        public override void SetValues(Dictionary<string, object> valuesList)
        {
            m_qzQuietZones.SetValues(valuesList);
            m_mdMainDimensions.SetValues(valuesList);
            m_cbcCheckBoxes.SetValues(valuesList);      
        }

        /// <summary>
        /// Each panel adds its own entries to the same dictionary, which the caller owns.
        /// </summary>
        public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
        {
            m_mdMainDimensions.GetValues(propertiesCollection);
            m_qzQuietZones.GetValues(propertiesCollection);
            m_cbcCheckBoxes.GetValues(propertiesCollection);
        }
    }
    #endregion
}

/*
 * Builds the WinForms editors for a Macro PDF417 barcode and moves values between them and a
 * shared name-to-value dictionary. CreateBarcodeControls seeds three panels from the dummy
 * barcode's current properties and stores them in fields. SetValues pushes a dictionary into those
 * panels, and AddTypeProperties collects their values back into one. Both later methods read the
 * fields, so CreateBarcodeControls must run first. It repeats the plain PDF417 editor and adds a
 * file ID plus a segment count and segment index.
 */
using Neodynamic.WinControls.BarcodeProfessional;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{  
    #region CMacroPdf417Type

    /// <summary>
    /// The attribute's symbology matches the one BarcodeType returns, so keep the two in step.
    /// </summary>
    [CBarcodeType(Symbology.MacroPdf417)]
    [CBarcodeTypeDummyValue("1234567890")]
    public class CMacroPdf417Type : CBarcodeTypeBase
    {
        /// <summary>
        /// Set only by CreateBarcodeControls and read by SetValues and AddTypeProperties.
        /// </summary>
        private CMainDimensions m_mdMainDimensions;
        private CQuietZonesControl m_qzQuietZones;
        private CCheckBoxesControl m_cbcCheckBoxes;


        #region Properties
        #region Type
        /// <summary>
        /// Barcode symbology type
        /// </summary>
        /// <returns>Barcode symbology type</returns>
        public override Symbology BarcodeType { get { return Symbology.MacroPdf417; } }
        #endregion


        #endregion

        public override void CreateBarcodeControls(GraphicsUnit measureUntits, BarcodeProfessional dummyBarcode)
        {
            // Each call starts a new list and new panels, so this type no longer holds earlier
            // panels.
            Controls = new List<Control>();
            m_mdMainDimensions = new CMainDimensions(measureUntits);

            // The string keys equal the names of the BarcodeProfessional properties that seed each
            // editor, and they are the names used in the value dictionaries.
            m_mdMainDimensions.AddValueboxControl("BarWidth", CBarcodeConfigurationLocalizer.ControlCaptionBarWidth, new Size(88, 44), dummyBarcode.BarWidth);

            m_mdMainDimensions.AddNumericUpDownControl<int>("BarRatio", CBarcodeConfigurationLocalizer.ControlCaptionBarRatio, new Size(70, 44), dummyBarcode.BarRatio, 0, 1, 1, 100);

            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417Columns", CBarcodeConfigurationLocalizer.ControlCaptionPdf417Columns, new Size(80, 44), dummyBarcode.Pdf417Columns, 0, 1, 0, 30);

            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417Rows", CBarcodeConfigurationLocalizer.ControlCaptionPdf417Rows, new Size(80, 44), dummyBarcode.Pdf417Rows, 0, 1, 0, 90);

            m_mdMainDimensions.AddComboboxControl<Pdf417ErrorCorrection>("Pdf417ErrorCorrectionLevel", CBarcodeConfigurationLocalizer.ControlCaptionPdf417ErrorCorrectionLevel, new Size(88, 44), dummyBarcode.Pdf417ErrorCorrectionLevel);

            m_mdMainDimensions.AddComboboxControl<Pdf417CompactionType>("Pdf417CompactionType", CBarcodeConfigurationLocalizer.ControlCaptionPdf417CompactionType, new Size(88, 44), dummyBarcode.Pdf417CompactionType);

            m_mdMainDimensions.AddNumericUpDownControl<float>("Pdf417AspectRatio", CBarcodeConfigurationLocalizer.ControlCaptionPdf417AspectRatio, new Size(80, 44), dummyBarcode.Pdf417AspectRatio, 2, 0.1f, 0.0f, 1.0f);
            //
            // Macro Fields
            //
            m_mdMainDimensions.AddTextboxControl("Pdf417FileId", CBarcodeConfigurationLocalizer.ControlCaptionPdf417FileId, new Size(88, 44), dummyBarcode.Pdf417FileId, ValidateFileIDText);
            // The index's upper argument, 99998, is one below the count's 99999, so the highest
            // index stays below the highest count.
            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417SegmentCount", CBarcodeConfigurationLocalizer.ControlCaptionSegmentCount, new Size(80, 44), dummyBarcode.Pdf417SegmentCount, 0, 1, 0, 99999);
            m_mdMainDimensions.AddNumericUpDownControl<int>("Pdf417SegmentIndex", CBarcodeConfigurationLocalizer.ControlCaptionSegmentIndex, new Size(80, 44), dummyBarcode.Pdf417SegmentIndex, 0, 1, 0, 99998);
            // 
            // Anchoring
            //
            m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // The Controls list is filled in this order: main dimensions, then checkboxes, then
            // quiet zones.
            Controls.Add(m_mdMainDimensions);
            // 
            // PDF417 truncated Checkbox
            //
            m_cbcCheckBoxes = new CCheckBoxesControl();
            m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            // The checkbox key comes from nameof, so it follows a rename of Pdf417Truncated,
            // unlike the literal keys above.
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
        /// Calls through the panel fields directly, so a call before CreateBarcodeControls throws
        /// NullReferenceException.
        /// </summary>
        public override void SetValues(Dictionary<string, object> valuesList)
        {
            m_qzQuietZones.SetValues(valuesList);
            m_mdMainDimensions.SetValues(valuesList);
            m_cbcCheckBoxes.SetValues(valuesList);  

        }

        /// <summary>
        /// Fills the caller's dictionary from all three panels in turn.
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

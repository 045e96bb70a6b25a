using System.Windows.Forms;
using System.Collections.Generic;
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfigurator.BarcodeTypes
{
	/// <summary>
	/// Represents the configuration panel for Code 128 barcodes.
	/// </summary>
	[CBarcodeType(Symbology.Code128), CBarcodeTypeDummyValue("1234567890")]
	public class CCode128Type:CBarcodeTypeBase
	{
		/* ############## PUBLIC PROPERTIES ################ */

		///<summary>
		/// Returns the barcode type (symbology).
		///</summary>
		public override Symbology BarcodeType{get{return Symbology.Code128;}}


		/* ############## PRIVATE MEMBERS ################# */
		CMainDimensions m_mdMainDimensions;
		/// <summary>
		/// Each section control is kept in a field so SetValues and AddTypeProperties can reach it
		/// after CreateBarcodeControls has built it.
		/// </summary>
		CQuietZonesControl m_qzQuietZones;
		CBearerBar m_bbBearerBar;
		CCheckBoxesControl m_cbcCheckBoxes;
		/* ############## PUBLIC METHODS ################# */

		///<summary>
		/// Creates the barcode-type configuration panel.
		///</summary>
		///<param name="dummyBarcode">A default barcode object to use as a data barcode.</param>
		///<param name="measureUntits">The units of measure to display in the measure boxes.</param>
		public override void CreateBarcodeControls(System.Drawing.GraphicsUnit measureUntits, Neodynamic.WinControls.BarcodeProfessional.BarcodeProfessional dummyBarcode)
		{
			// A fresh list replaces the old one, so handlers attached before this call stay on the
			// old controls; subscribe only after the panel is built.
			Controls = new List<Control>();

			//Main settings/dimensions
			m_mdMainDimensions = new CMainDimensions(measureUntits);
			//BarHeight
			m_mdMainDimensions.AddValueboxControl(
				nameof(dummyBarcode.BarHeight),
				CBarcodeConfigurationLocalizer.ControlCaptionBarHeight,
				new System.Drawing.Size(88, 44),
				dummyBarcode.BarHeight);
			//BarWidth
			m_mdMainDimensions.AddValueboxControl(
				nameof(dummyBarcode.BarWidth),
				CBarcodeConfigurationLocalizer.ControlCaptionBarWidth,
				new System.Drawing.Size(88, 44),
				dummyBarcode.BarWidth);
			//Code128CharSet
			m_mdMainDimensions.AddComboboxControl<Code128>(
				nameof(dummyBarcode.Code128CharSet),
				CBarcodeConfigurationLocalizer.ControlCaptionCode128CharSet,
				new System.Drawing.Size(77, 44),
				dummyBarcode.Code128CharSet);
			// Left and right anchors make the section stretch with its container; the section
			// holds the bar boxes and the Code128 character-set combobox.
			m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(m_mdMainDimensions);

			//Bearer Bar
			m_bbBearerBar = new CBearerBar(measureUntits, dummyBarcode.BearerBarStyle, dummyBarcode.BearerBarWidth);
			// The bearer-bar section starts from the style and width of the data barcode, shown in
			// the chosen measure units.
			m_bbBearerBar.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// The bearer bar comes second in Controls, so it is second for event subscription and
			// Dispose.
			Controls.Add(m_bbBearerBar);

			//Other checkboxes
			m_cbcCheckBoxes = new CCheckBoxesControl();
			m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			//AddChecksum
			m_cbcCheckBoxes.AddCheckBox(
				CBarcodeConfigurationLocalizer.ControlCaptionAddChecksum, 
				nameof(dummyBarcode.AddChecksum), 
				dummyBarcode.AddChecksum);
			// The AddChecksum key comes from nameof, so it matches the barcode property name.
			Controls.Add(m_cbcCheckBoxes);

			//Quiet Zone
			m_qzQuietZones = new CQuietZonesControl
				(measureUntits, 
				dummyBarcode.QuietZoneWidth, 
				dummyBarcode.TopMargin, 
				dummyBarcode.BottomMargin);
			m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// The quiet-zone section is added last.
			Controls.Add(m_qzQuietZones);
		}

		///<summary>
		/// Sets the provided values for barcode-type configuration controls. 
		///</summary>
		///<param name="valuesList">A dictionary of values to initialize barcode-type configuration controls.</param>
		public override void SetValues(Dictionary<string, object> valuesList)
		{
			// CreateBarcodeControls must run first; before it the section fields are null and this
			// call throws NullReferenceException.
			m_mdMainDimensions.SetValues(valuesList);
			m_qzQuietZones.SetValues(valuesList);
			m_bbBearerBar.SetValues(valuesList);
			m_cbcCheckBoxes.SetValues(valuesList);
		}

		///<summary>
		/// Gets the values specific for this barcode from barcode-type configuration controls. 
		///</summary>
		///<param name="propertiesCollection">A value collection to fill in with barcode-type configuration controls values.</param>
		public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
		{
			// Every section, the bearer bar included, writes into the same dictionary, keyed by
			// barcode property name.
			m_mdMainDimensions.GetValues(propertiesCollection);
			m_qzQuietZones.GetValues(propertiesCollection);
			m_bbBearerBar.GetValues(propertiesCollection);
			m_cbcCheckBoxes.GetValues(propertiesCollection);
		}
	}
}

using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Neodynamic.WinControls.BarcodeProfessional;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
	/// <summary>
	/// Represents the configuration panel for UPC-E barcodes. 
	/// </summary>
	[CBarcodeType(Symbology.UPCE), CBarcodeTypeDummyValue("1234567890")]
	public class CUpcEType:CBarcodeTypeBase
	{
		/* ############## PUBLIC PROPERTIES ################ */

		///<summary>
		/// Returns the barcode type (symbology).
		///</summary>
		public override Symbology BarcodeType{get{return Symbology.UPCE;}}


		/* ############## PRIVATE MEMBERS ################# */

		CMainDimensions m_mdMainDimensions;
		/// <summary>
		/// Each section control is kept in a field so SetValues and AddTypeProperties can reach it
		/// after CreateBarcodeControls has built it.
		/// </summary>
		CQuietZonesControl m_qzQuietZones;
		CCheckBoxesControl m_cbcCheckBoxes;
		CSupplementControl m_cscSupplementControl;


		/* ############## PUBLIC METHODS ################# */

		///<summary>
		/// Creates the barcode-type configuration panel.
		///</summary>
		///<param name="dummyBarcode">A default barcode object to use as a data barcode.</param>
		///<param name="measureUntits">The units of measure to display in the measure boxes.</param>
		public override void CreateBarcodeControls(GraphicsUnit measureUntits, Neodynamic.WinControls.BarcodeProfessional.BarcodeProfessional dummyBarcode)
		{
			// A fresh list replaces the old one, so handlers attached through
			// BarcodePropertyChanged before this call stay on the old controls; subscribe only
			// after the panel is built.
			Controls = new List<Control>();

			//Main settings/dimensions
			m_mdMainDimensions = new CMainDimensions(measureUntits);
			//BarHeight
			m_mdMainDimensions.AddValueboxControl(
				nameof(dummyBarcode.BarHeight),
				CBarcodeConfigurationLocalizer.ControlCaptionBarHeight,
				new Size(88, 44),
				dummyBarcode.BarHeight);
			//BarWidth
			m_mdMainDimensions.AddValueboxControl(
				nameof(dummyBarcode.BarWidth),
				CBarcodeConfigurationLocalizer.ControlCaptionBarWidth,
				new Size(88, 44),
				dummyBarcode.BarWidth);
			//GuardBarHeight
			m_mdMainDimensions.AddValueboxControl(
				nameof(dummyBarcode.GuardBarHeight),
				CBarcodeConfigurationLocalizer.ControlCaptionGuardBarHeight,
				new Size(88, 44),
				dummyBarcode.GuardBarHeight);
			//UpcESystem
			m_mdMainDimensions.AddComboboxControl<UpcE>(
				nameof(dummyBarcode.UpcESystem),
				CBarcodeConfigurationLocalizer.ControlCaptionCode128CharSet,
				new Size(77, 44),
				dummyBarcode.UpcESystem);
			// Left and right anchors make the section stretch with the width of its container; the
			// section holds the three value boxes and the UpcE system combobox.
			m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// The order of Controls.Add sets the order in which event subscription and Dispose
			// visit the sections.
			Controls.Add(m_mdMainDimensions);

			//Other checkboxes
			m_cbcCheckBoxes = new CCheckBoxesControl();
			// The keys given by nameof are the barcode property names, so values read back can be
			// applied to a barcode by name.
			m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			//GuardBar
			m_cbcCheckBoxes.AddCheckBox(
				CBarcodeConfigurationLocalizer.ControlCaptionGuardBar,
				nameof(dummyBarcode.GuardBar),
				dummyBarcode.GuardBar);
			//DisplayLightMarginIndicator
			m_cbcCheckBoxes.AddCheckBox(
				CBarcodeConfigurationLocalizer.ControlCaptionDisplayLightMarginIndicator,
				nameof(dummyBarcode.DisplayLightMarginIndicator),
				dummyBarcode.DisplayLightMarginIndicator);
			// The checkbox section is added only after both checkboxes exist, so the list holds it
			// complete.
			Controls.Add(m_cbcCheckBoxes);

			//Supplement
			m_cscSupplementControl = new CSupplementControl
				(measureUntits,
				dummyBarcode.EanUpcSupplement,
				dummyBarcode.EanUpcSupplementCode,
				dummyBarcode.EanUpcSupplementSeparation,
				dummyBarcode.EanUpcSupplementTopMargin);
			m_cbcCheckBoxes.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// The supplement section takes its start values from the EanUpcSupplement properties
			// of the data barcode.
			Controls.Add(m_cscSupplementControl);

			//Quiet Zone
			m_qzQuietZones = new CQuietZonesControl
				(measureUntits, 
				dummyBarcode.QuietZoneWidth, 
				dummyBarcode.TopMargin, 
				dummyBarcode.BottomMargin);
			// Quiet-zone width and top and bottom margins are shown in the same units as the other
			// measure boxes.
			m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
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
			m_cbcCheckBoxes.SetValues(valuesList);
			m_cscSupplementControl.SetValues(valuesList);
		}

		///<summary>
		/// Gets the values specific for this barcode from barcode-type configuration controls. 
		///</summary>
		///<param name="propertiesCollection">A value collection to fill in with barcode-type configuration controls values.</param>
		public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
		{
			// Every section writes into the same dictionary, keyed by barcode property name,
			// including UpcESystem.
			m_mdMainDimensions.GetValues(propertiesCollection);
			m_qzQuietZones.GetValues(propertiesCollection);
			m_cbcCheckBoxes.GetValues(propertiesCollection);
			m_cscSupplementControl.GetValues(propertiesCollection);
		}
	}
}

using System.Windows.Forms;
using System.Collections.Generic;
using BarcodeConfigurator.Localization;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfigurator.BarcodeTypes
{
	/// <summary>
	/// Represents the configuration panel for Code 16k barcodes.
	/// </summary>
	[CBarcodeType(Symbology.Code16k), CBarcodeTypeDummyValue("1234567890")]
	public class CCode16kType:CBarcodeTypeBase
	{
		/* ############## PUBLIC PROPERTIES ################ */

		///<summary>
		/// Returns the barcode type (symbology).
		///</summary>
		public override Symbology BarcodeType{get{return Symbology.Code16k;}}


		/* ############## PRIVATE MEMBERS ################# */

		CMainDimensions m_mdMainDimensions;
		/// <summary>
		/// Each section control is kept in a field so SetValues and AddTypeProperties can reach it
		/// after CreateBarcodeControls has built it.
		/// </summary>
		CQuietZonesControl m_qzQuietZones;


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
			//Code16kMode
			m_mdMainDimensions.AddComboboxControl<Code16k>(
				nameof(dummyBarcode.Code16kMode),
				CBarcodeConfigurationLocalizer.ControlCaptionCode16kMode,
				new System.Drawing.Size(77, 44),
				dummyBarcode.Code16kMode);
			// Left and right anchors make the section stretch with its container; the section
			// holds the bar boxes and the Code16k mode combobox.
			m_mdMainDimensions.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(m_mdMainDimensions);

			//Quiet Zone
			m_qzQuietZones = new CQuietZonesControl
				(measureUntits, 
				dummyBarcode.QuietZoneWidth, 
				dummyBarcode.TopMargin, 
				dummyBarcode.BottomMargin);
			m_qzQuietZones.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			// The panel has only two sections: dimensions and quiet zones.
			Controls.Add(m_qzQuietZones);
		}

		///<summary>
		/// Sets the provided values for barcode-type configuration controls. 
		///</summary>
		///<param name="valuesList">A dictionary of values to initialize barcode-type configuration controls.</param>
		public override void SetValues(Dictionary<string, object> valuesList)
		{
			// CreateBarcodeControls must run first; before it both fields are null and this call
			// throws NullReferenceException.
			m_qzQuietZones.SetValues(valuesList);
			m_mdMainDimensions.SetValues(valuesList);
		}

		///<summary>
		/// Gets the values specific for this barcode from barcode-type configuration controls. 
		///</summary>
		///<param name="propertiesCollection">A value collection to fill in with barcode-type configuration controls values.</param>
		public override void AddTypeProperties(Dictionary<string, object> propertiesCollection)
		{
			// Both sections write into the same dictionary, keyed by barcode property name.
			m_mdMainDimensions.GetValues(propertiesCollection);
			m_qzQuietZones.GetValues(propertiesCollection);
		}
	}
}

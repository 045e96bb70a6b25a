using System;
using System.Windows.Forms;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfigurator.BarcodeTypes
{
	/// <summary>
	/// Represents a custom attribute that specifies the barcode symbology handled by a barcode type.
	/// </summary>
	public class CBarcodeTypeAttribute : Attribute
	{
		/// <summary>
		/// Set once in the constructor and never changed afterwards.
		/// </summary>
		private Symbology m_tpBarcodeType;

		///<summary>
		/// Gets a barcode symbology.
		///</summary>
		public Symbology Symbology
		{
			get { return m_tpBarcodeType; }
		}

		///<summary>
		/// Creates a new instance of BarcodeTypeAttribute class.
		///</summary>
		///<param name="barcodeSymbology">A barcode symbology.</param>
		public CBarcodeTypeAttribute(Symbology barcodeSymbology)
		{
			// The symbology given here is the one this attribute reports for the type it marks.
			m_tpBarcodeType = barcodeSymbology;
		}
	}
}

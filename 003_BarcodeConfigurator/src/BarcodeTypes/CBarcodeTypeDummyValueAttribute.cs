using System;
using System.Windows.Forms;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfigurator.BarcodeTypes
{
	/// <summary>
	/// Represents a dummy attribute for barcode.
	/// </summary>
	public class CBarcodeTypeDummyValueAttribute:Attribute
	{
		string m_sDummyValue;

		///<summary>
		/// Gets or sets the dummy value.
		///</summary>
		public string DummyValue
		{
			// The value is the one passed to the constructor unless it has been set again since.
			get { return m_sDummyValue; }
			set { m_sDummyValue = value; }
		}

		///<summary>
		/// Creates a new instance of BarcodeTypeDummyValueAttribute class.
		///</summary>
		///<param name="dummyValue">A dummy value.</param>
		public CBarcodeTypeDummyValueAttribute(string dummyValue)
		{
			// The value is stored as given, including null.
			DummyValue = dummyValue;
		}
	}
}

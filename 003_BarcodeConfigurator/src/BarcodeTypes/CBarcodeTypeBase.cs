using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using BarcodeConfigurator.Localization;

namespace BarcodeConfigurator.BarcodeTypes
{
	/// <summary>
	/// Represents a base class for barcode configuration. 
	/// </summary>
	public abstract class CBarcodeTypeBase:IBarcodePropertyChanged, IDisposable
	{
		/* ############## PUBLIC PROPERTIES ################ */

		///<summary> 
		/// Gets the Barcode symbology (type).
		///</summary>
		public abstract Neodynamic.WinControls.BarcodeProfessional.Symbology BarcodeType {get;}


		/* ############## PRIVATE MEMBERS ################# */

		List<Control> m_lstControlsList = new List<Control>();
		/// <summary>
		/// Built on first read of DefaultValues and kept for the lifetime of the object.
		/// </summary>
		Dictionary<string, object> m_lstDefaults;


		/* ############## PUBLIC METHODS ################# */

		///<summary>
		/// Creates the barcode-type configuration panel.
		///</summary>
		///<param name="dummyBarcode">A default barcode object to use as a data barcode.</param>
		///<param name="measureUntits">The units of measure to display in the measure boxes.</param>
		public abstract void CreateBarcodeControls(GraphicsUnit measureUntits, Neodynamic.WinControls.BarcodeProfessional.BarcodeProfessional dummyBarcode);
		///<summary>
		/// Sets the provided values for barcode-type configuration controls. 
		///</summary>
		///<param name="valuesList">A dictionary of values to initialize barcode-type configuration controls.</param>
		public abstract void SetValues(Dictionary<string, object> valuesList);
		///<summary>
		/// Gets the values specific for this barcode from barcode-type configuration controls. 
		///</summary>
		///<param name="propertiesCollection">A value collection to fill in with barcode-type configuration controls values.</param>
		public abstract void AddTypeProperties(Dictionary<string, object> propertiesCollection);

		/// <summary>
		/// Cancels validation unless the text holds a whole word made of three-digit groups whose
		/// first digit is 0 to 8. For example, "081" and "123456" pass, while "912" and "12" fail.
		/// </summary>
		internal static void ValidateFileIDText(object sender, CTextValidatingEventArgs e)
		{
			e.Cancel = !System.Text.RegularExpressions.Regex.IsMatch(e.ValidatingText, "\\b([0-8][0-9][0-9])+\\b");
			if (e.Cancel)
			{
				MessageBox.Show(CBarcodeConfigurationLocalizer.CBarcodeTypeBase_InvalidFileID, CBarcodeConfigurationLocalizer.ApplicationCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}


		/* ############## PUBLIC PROPERTIES ################ */

		///<summary>
		/// Gets or sets the controls list with barcode properties (Label and Value).
		///</summary>
		///<returns>A list of controls with barcode properties (Label and Value).</returns>
		public List<Control> Controls
		{
			// Returns null after Dispose.
			get { return m_lstControlsList; }
			set { m_lstControlsList = value; }
		}

		///<summary>
		/// Gets barcode type's default values.
		///</summary>
		public Dictionary<string, object> DefaultValues
		{
			get
			{
				// Any override of CreateDefaultsList must call the base version, because only it
				// assigns this field; a null here makes the copy below throw
				// ArgumentNullException.
				if (m_lstDefaults == null)
				{
					CreateDefaultsList();
				}
				// Returns a copy, so callers can change it without touching the stored defaults.
				return new Dictionary<string, object>(m_lstDefaults);
			}
		}

		///<summary>
		/// Sets barcode type's default values to a specified barcode object. 
		///</summary>
		///<param name="barcode">A barcode object to which to set the default values.</param>
		public void SetDefaultValuesForBarcode(ref CFixedBarcode barcode)
		{
			foreach (KeyValuePair<string, object> pair in DefaultValues)
			{
				// Each key must name a property of the barcode, and its value must fit that
				// property's type; an unknown key makes the indexer return null and the call
				// throw.
				TypeDescriptor.GetProperties(barcode)[pair.Key].SetValue(barcode, pair.Value);
			}
		}


		/* ############## EVENTS ################# */

		///<summary>
		/// Represents a delegate of BarcodePropertyChanged event.
		///</summary>
		public event CBarcodePropertyChangedEventHandler BarcodePropertyChanged
		{
			add
			{
				// Only sections that are in the list now and implement IBarcodePropertyChanged get
				// the handler; a null handler, or a disposed object, is ignored.
				if (value != null && m_lstControlsList != null)
				{
					for (int i = 0; i < m_lstControlsList.Count; i++)
					{
						var changed = m_lstControlsList[i] as IBarcodePropertyChanged;
						if (changed != null)
						{
							changed.BarcodePropertyChanged += value;
						}
					}
				}
			}
			remove
			{
				// Must be called while the list still holds the same sections that were there when
				// the handler was added.
				if (value != null && m_lstControlsList != null)
				{
					for (int i = 0; i < m_lstControlsList.Count; i++)
					{
						var changed = m_lstControlsList[i] as IBarcodePropertyChanged;
						if (changed != null)
						{
							changed.BarcodePropertyChanged -= value;
						}
					}
				}
			}
		}

		#region "IDisposable Support"
		///<summary>
		/// Destroys the object instance and releases all resources.
		///</summary>
		public void Dispose()
		{
			if (m_lstControlsList != null)
			{
				for (int i = 0; i < m_lstControlsList.Count; i++)
				{
					// The sections are disposed in the order they were added.
					m_lstControlsList[i].Dispose();
				}
			}
			// A second Dispose finds a null list and does nothing.
			m_lstControlsList = null;
		}
		#endregion

		///<summary>
		/// Method for creating barcode type's default values.
		///</summary>
		protected virtual void CreateDefaultsList()
		{
			m_lstDefaults = new Dictionary<string, object>();
			// Key and value must match the BarWidth property and its float type, because
			// SetDefaultValuesForBarcode applies them by name.
			m_lstDefaults.Add("BarWidth", 0.02f);
		}

	}
}

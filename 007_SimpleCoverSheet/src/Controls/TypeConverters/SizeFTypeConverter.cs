using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// SizeFTypeConverter - converts the SizeF type based on a list of properties.
	/// </summary>
	public class SizeFTypeConverter : TypeConverter
	{
		/// <summary>
		/// Display names are looked up as this prefix plus the property name, for example
		/// PG_TypeSizeFWidth.
		/// </summary>
		private const string Prefix = "PG_TypeSizeF";
		/// <summary>
		/// These names must match SizeF property names. They index its descriptors and the
		/// dictionary read by CreateInstance.
		/// </summary>
		private const string PropertyWidth = "Width";
		private const string PropertyHeight = "Height";

		/// <summary>
		/// Initializes a new instance of the <see cref="SizeFTypeConverter"/> class.
		/// </summary>
		public SizeFTypeConverter()
		{
			// The collection is built once per converter instance, so display names follow the UI
			// culture in effect at construction.
			CreatePropertyDescriptorCollection();
		}

		/// <summary>
		/// Gets the resource manager.
		/// </summary>
		/// <value>The resource manager.</value>
		protected virtual System.Resources.ResourceManager ResourceManager
		{
			get
			{
				return ControlsLocalizer.ResourceManager;
			}
		}

		/// <summary>
		/// The PropertyDescriptorCollection for this object
		/// </summary>
		protected PropertyDescriptorCollection m_pdc = null;

		/// <summary>
		/// Create the custom property descriptor collection. This is used to show the two
		/// properties that can be edited in the property grid...
		/// </summary>
		protected virtual void CreatePropertyDescriptorCollection()
		{
			// Create our collection
			m_pdc = new PropertyDescriptorCollection(null);
			

			// Our sorted set of properties
			string[] properties = { PropertyWidth, PropertyHeight };

			// Our desired properties of the size
            PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(typeof(SizeF));
			// Add these fields
			foreach(string name in properties)
			{
				// Get the property
                PropertyDescriptor pd = propertyDescriptorCollection[name];
				
				// Create an attribute that allows us to set the display name. 
				DisplayNameAttribute displayName = new DisplayNameAttribute(ResourceManager.GetString(Prefix + name));

                // The order of the names array is reused by the Sort below, which keeps Width
                // before Height in the grid.
                PropertyDescriptor propertyDescriptor = TypeDescriptor.CreateProperty(typeof(SizeF), pd,
				                                                                      new Attribute[] {displayName});
				m_pdc.Add(propertyDescriptor);
			}
			
			// Sort this set of properties
			m_pdc = m_pdc.Sort(properties);
		}


		#region TypeConverter Implementation

		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="sourceType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(String))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value to the converter's native type.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The Object to convert.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo
			culture, object value)
		{
			if (value is String)
			{
				try
				{
					string s = (string)value;

					char[] separator = {';'};
					// Expects "width; height", for example "210; 297", as ConvertTo writes it. Any
					// fields after the second are ignored.
					string[] values = s.Split(separator);
					// Convert.ToSingle parses with the current culture and allows surrounding
					// spaces, so " 297" is read as 297.
					float width = Convert.ToSingle(values[0]);
					float height = Convert.ToSingle(values[1]);
					return new SizeF(width, height);
				} catch 
				{
					// Malformed text is not passed to the base converter. Any failure, such as a
					// missing second field or a non-number, becomes one ApplicationException with
					// a localized message.
					throw new ApplicationException(ControlsLocalizer.Error_UnableToCast);
				}
			}
			// Values that are not strings are left to TypeConverter.
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="destinationType">A Type that represents the type you want to convert to.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			if (destinationType == typeof(String))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given value to the converter's native type.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The Object to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo
			culture, object value, Type destinationType)
		{
			if (value is SizeF)
			{
				SizeF rect = (SizeF)value;
				if (destinationType == typeof(string))
				{
					// Written with "; " so the split on ';' in ConvertFrom round-trips. For
					// example, 8.5 by 11 becomes "8.5; 11" in a culture using '.'.
					return	rect.Width.ToString() + "; " + rect.Height.ToString();
				} 
				if (destinationType == typeof(InstanceDescriptor)) 
				{
					// The InstanceDescriptor lets designer serialization emit new SizeF(width,
					// height).
					ConstructorInfo ctor = typeof(SizeF).GetConstructor(new Type[] {typeof(float), typeof(float)});
					if (ctor != null) 
					{
						return new InstanceDescriptor(ctor, new object[] {rect.Width, rect.Height});
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns whether changing a value on this object requires a call to CreateInstance to create a new value, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if changing a property on this object requires a call to CreateInstance to create a new value; otherwise, false.</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
		{ 
			return true; 
		}

		/// <summary>
		/// Creates an instance of the SizeF type used by this converter, given a set of property values for the object.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="propertyValues">An IDictionary of new property values.</param>
		/// <returns>An Object representing the given PropertyValues.</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary
			propertyValues)
		{
			// Get our individual parameters
			float width = (float)propertyValues[PropertyWidth];
			// Both keys must be present and hold floats, otherwise the cast throws.
			float height = (float)propertyValues[PropertyHeight];

			// Create the size
			return new SizeF(width, height);
		}

		/// <summary>
		/// Returns whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if PropertyDescriptorCollection.GetProperties should be called to find the properties of this object; otherwise, false.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) 
		{ 
			// This lets the grid expand Width and Height as separate rows.
			return true; 
		}

		/// <summary>
		/// Returns a collection of properties for the type of array specified by the value parameter, using the specified context and attributes.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="value">An Object that specifies the type of array for which to get properties.</param>
		/// <param name="attributes">An array of type Attribute that is used as a filter.</param>
		/// <returns>A PropertyDescriptorCollection with the properties that are exposed for this data type, or null if there are no properties.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext
			context, object value, Attribute[] attributes)
		{
			// The same prebuilt collection is returned for every value, and the filters are not
			// applied.
			return m_pdc;
		}
		#endregion
	}
}

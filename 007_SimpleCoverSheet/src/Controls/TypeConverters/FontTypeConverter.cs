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
	/// FontTypeConverter - converts the Font type based on a list of properties.
	/// </summary>
	public class FontTypeConverter : FontConverter
	{
		/// <summary>
		/// Display names are looked up as this prefix plus the property name, for example
		/// PG_TypeFontBold.
		/// </summary>
		private const string Prefix = "PG_TypeFont";
		private const char Separator = ';';
		/// <summary>
		/// These names must match Font property names. They index
		/// TypeDescriptor.GetProperties(typeof(Font)) and the dictionary read by CreateInstance,
		/// and a name Font lacks would leave pd null.
		/// </summary>
		private const string PropertyName = "Name";
		private const string PropertySize = "Size";
		private const string PropertyBold = "Bold";
		private const string PropertyItalic = "Italic";
		private const string PropertyStrikeout = "Strikeout";
		private const string PropertyUnderline = "Underline";

		/// <summary>
		/// Initializes a new instance of the <see cref="FontTypeConverter"/> class.
		/// </summary>
		public FontTypeConverter()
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
		/// Create the custom property descriptor collection. This is used to show the
		/// properties that can be edited in the property grid...
		/// </summary>
		protected virtual void CreatePropertyDescriptorCollection()
		{
			// Create our collection
			m_pdc = new PropertyDescriptorCollection(null);
			
			// Our sorted set of properties
			String[] properties = {PropertyName, PropertySize, PropertyBold, PropertyItalic, PropertyStrikeout, PropertyUnderline};
			
			// Our desired properties of the font
            PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(typeof(Font));
            PropertyDescriptor propertyDescriptor = null;
			// The order of this array also drives the Sort below. That keeps Name and Size first
			// and then the style flags, instead of an alphabetical grid.
			foreach (String name in properties)
			{
				// Get the PropertyDescriptor for the font
				PropertyDescriptor pd = propertyDescriptorCollection[name];
				
				// Create an attribute that allows us to set the display name. 
				DisplayNameAttribute displayName = new DisplayNameAttribute(ResourceManager.GetString(Prefix + name));
				
				// If this is boolean, create a type converter that translates this
				if (pd.PropertyType == typeof(bool))
                {
                    // Bold, Italic, Strikeout and Underline get the localized boolean converter so
                    // their values show as localized words.
                    TypeConverterAttribute converter = new TypeConverterAttribute(typeof(BooleanTypeConverter));
					propertyDescriptor = TypeDescriptor.CreateProperty(typeof(Font), pd, new Attribute[] {displayName, converter});
				}
				else
				{
					propertyDescriptor = TypeDescriptor.CreateProperty(
						typeof(Font), pd, new Attribute[] {displayName});
				}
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
				// Any parse failure, including fewer than three fields or an empty string, is
				// caught and falls back to FontConverter's own parsing.
				try
				{
					String v = (String)value;
					// Expects "face; size; style", for example "Tahoma; 15.75; Regular", which is
					// the form ConvertTo writes.
					String[] values = v.Split(Separator);
					String face = values[0].Trim();
					// Convert.ToSingle uses the current culture, matching the Size.ToString used
					// in ConvertTo, so the text round-trips within one culture.
					float emSize = Convert.ToSingle(values[1].Trim());
					// FontStyle.ToString writes combined flags with commas, for example "Bold,
					// Italic". Enum.Parse accepts that, and commas do not clash with the ';' field
					// separator.
					FontStyle fs = (FontStyle)Enum.Parse(typeof(FontStyle), values[2].Trim());
					return new Font(face, emSize, fs);
				}
				catch {}
			}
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
			if (destinationType == typeof(String))
				return true;
			// InstanceDescriptor support lets designer serialization emit the font as a
			// constructor call.
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The Object to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo
			culture, object value, Type destinationType)
		{
			if (value is Font)
			{
				Font font = (Font)value;
				if (destinationType == typeof(String))
				{
					// We want something like this: Tahoma; 15.75; Regular
					String[] values = {font.Name, font.Size.ToString(), font.Style.ToString()};
					// Fields are joined with "; " so ConvertFrom can split on ';' and trim the
					// spaces.
					return String.Join("; ", values);
				}
				if (destinationType == typeof(InstanceDescriptor))
				{
					// This allows code compilation for particular values...
					ConstructorInfo ctor = typeof(Font).GetConstructor(new Type[] {typeof(String), typeof(float), typeof(FontStyle)});
					// The Font(string, float, FontStyle) constructor is used, so only name, size
					// and style are carried into generated code.
					if (ctor != null)
						return new InstanceDescriptor(ctor, new Object[] {font.Name, font.Size, font.Style});
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if PropertyDescriptorCollection.GetProperties should be called to find the properties of this object; otherwise, false.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) 
		{ 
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
			// The same prebuilt collection is returned for every value. The value and attribute
			// filters are not applied.
			return m_pdc;
		}

		#endregion

		#region UITypeEditor Implementation

		/// <summary>
		/// Returns whether changing a value on this object requires a call to CreateInstance to create a new value, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if changing a property on this object requires a call to CreateInstance to create a new value; otherwise, false.</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
		{ 
			// True makes the grid rebuild the Font through CreateInstance after a sub-property
			// edit, because a Font cannot be changed in place.
			return true; 
		}

		/// <summary>
		/// Creates an instance of the Font type used by this converter, given a set of property values for the object.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="propertyValues">An IDictionary of new property values.</param>
		/// <returns>An Object representing the given PropertyValues.</returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary
			propertyValues)
		{
			// Get our individual parameters
			String face = (String)propertyValues[PropertyName];
			// The casts assume every key is present with its property type. A missing key or a
			// value of another type throws.
			float emSize = (float)propertyValues[PropertySize];
			bool isBold = (bool)propertyValues[PropertyBold];
			bool isItalic = (bool)propertyValues[PropertyItalic];
			bool isStrikeout = (bool)propertyValues[PropertyStrikeout];
			bool isUnderline = (bool)propertyValues[PropertyUnderline];
			
			// Create our enumerated font type
			FontStyle fs = FontStyle.Regular;
			// Flags are combined starting from Regular (0). For example, Bold (1) and Underline
			// (4) give 5.
			if (isBold) fs |= FontStyle.Bold;
			if (isItalic) fs |= FontStyle.Italic;
			if (isStrikeout) fs |= FontStyle.Strikeout;
			if (isUnderline) fs |= FontStyle.Underline;

			// Create our font
			return new Font(face, emSize, fs);
		}

		#endregion
	}
}

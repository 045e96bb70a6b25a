using System;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.Resources;
using SimpleCoversheet.Controls.Localization;
using SimpleCoverSheetShared.TypeConverters;

namespace SimpleCoversheet.Controls.TypeConverters
{
    /// <summary>
	/// A standard TypeConverter for Enums that uses the DescriptionAttribute to get a converted string of a differnt text.
	/// </summary>
	public class DescriptionEnumTypeConverter : EnumConverter 
	{
		// Fields

        private Type m_type;

		/// <summary>
		/// Initializes a new instance of the <see cref="DescriptionEnumTypeConverter"/> class.
		/// </summary>
        /// <param name="type">Type to convert.</param>
        public DescriptionEnumTypeConverter(Type type)
            : base(type) 
        {
            // The enum type is kept for the reflection lookups in both conversion directions.
            m_type = type;
        }

		/// <summary>
		/// Gets the resource manager.
		/// </summary>
		/// <value>The resource manager.</value>
		protected virtual ResourceManager ResourceManager
		{
			get
			{
				// Derived converters may supply another resource set. Both directions read from
				// this same property, so text written by ConvertTo can be matched again by
				// ConvertFrom.
				return ControlsLocalizer.ResourceManager;
			}
		}

		#region EnumConverter Implementation

		/// <summary>
		/// Gets a value indicating whether this converter can
		/// convert an object to the given destination type using the context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="destType">A Type that represents the type you want to convert to.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) 
        { 
            // Only string is reported as a target, so designers will not ask for
            // InstanceDescriptor or other types.
            return destType == typeof(string); 
        }

		/// <summary>
		/// Converts the given value object to the specified destination type.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">The System.Globalization.CultureInfo to use as the current culture.</param>
		/// <param name="value">The System.Object to convert.</param>
		/// <param name="destType">The System.Type to convert the value parameter to.</param>
		/// <returns>
		/// An System.Object that represents the converted value.
		/// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            DescriptionAttribute att = null;
            // Enum.GetName returns null for a value with no named member, such as an unnamed
            // number. Such a value skips the attribute lookup and is shown through ToString.
            if (!string.IsNullOrEmpty(Enum.GetName(m_type, value)))
            {
                FieldInfo fi = m_type.GetField(Enum.GetName(m_type, value));
                if (fi != null)
                {
                    att = (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                }
            }
            // If we have an attribute, return the value
            if (att != null)
            {
                // The Description holds a resource key, not display text. For example,
                // scsSystemDSN looks up ESCSDSNType_SystemDSN in the current UI culture. A missing
                // key makes ResourceManager return null.
                return ResourceManager.GetString(att.Description);
            }
            // Otherwise return the string version
            else
            {
                return value.ToString();
            }
        }

		/// <summary>
		/// Gets a value indicating whether this converter
		/// can convert an object in the given source type to the enum using the context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="srcType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) 
        { 
            return srcType == typeof(string); 
        }

		/// <summary>
		/// Converts the given object to the enum type.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">The System.Globalization.CultureInfo to use as the current culture.</param>
		/// <param name="value">The System.Object to convert.</param>
		/// <returns>
		/// An System.Object that represents the converted value.
		/// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Loop through our enums
            foreach (FieldInfo fi in m_type.GetFields())
            {
                // Look for our attribute
                DescriptionAttribute att =
                    (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                // Check for our string
                if (att != null && (string)value == ResourceManager.GetString(att.Description))
                {
                    // The first member whose localized text equals the input exactly, including
                    // case, wins. Text that matches no description falls through to Enum.Parse on
                    // member names, which throws for unknown text.
                    return Enum.Parse(m_type, fi.Name);
                }
            }
            // If we couldn't find it...
            return Enum.Parse(m_type, (string)value);
        }

		#endregion
	}
}

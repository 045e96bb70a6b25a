using System;
using System.Globalization;
using System.ComponentModel;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// BooleanTypeConverter - localizes boolean values.
	/// </summary>
	public class BooleanTypeConverter : BooleanConverter
	{
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="sourceType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// String is accepted so the localized words chosen or typed in the grid can be parsed
			// back to a bool.
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="destinationType">A Type that represents the type you want to convert to.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given object to the converter's native type.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object
			value, Type destinationType)
		{
			//Perform our conversion as long as we can, otherwise allow base to convert
			if (destinationType == typeof(string) && value is bool)
			{
				// The localized words from ControlsLocalizer for the current UI culture are shown
				// instead of True and False.
				if ((bool)value == false)
					return ControlsLocalizer.PG_BooleanFalse;
				return ControlsLocalizer.PG_BooleanTrue;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Converts the given value to the converter's native type.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
		/// <param name="value">The Object to convert.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			//Perform our conversion as long as we can, otherwise allow base to convert
			if (value is string)
			{
				// Any string other than the exact localized true text gives false rather than an
				// error. This includes empty text, a different case, or English "True" under
				// another culture.
				return (string)value == ControlsLocalizer.PG_BooleanTrue;
			}
			// Values that are not strings are left to BooleanConverter.
			return base.ConvertFrom(context, culture, value);
		}
	}
}

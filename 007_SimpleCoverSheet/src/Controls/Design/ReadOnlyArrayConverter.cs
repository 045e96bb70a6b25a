using System;
using System.ComponentModel;
using System.Globalization;

namespace SimpleCoversheet.Controls.Design
{
	/// <summary>
	/// Shows a read-only string array in the property grid as one comma-separated line that
	/// expands to its elements.
	/// </summary>
	public class ReadOnlyArrayConverter : ArrayConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is string[] items)
				return string.Join(", ", items);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}

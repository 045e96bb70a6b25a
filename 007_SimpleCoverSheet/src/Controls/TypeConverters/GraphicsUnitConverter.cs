using System.Drawing;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// Converts a graphics unit to and from a string.
	/// </summary>
	public static class GraphicsUnitConverter
	{
		/// <summary>
		/// Wrapper for the enum converter for the specified type.
		/// </summary>
		private static EnumTypeConverter m_converter = 
			new EnumTypeConverter(typeof(GraphicsUnit));

		/// <summary>
		/// Converts from a <see cref="GraphicsUnit" /> to a string.
		/// </summary>
		/// <param name="graphicsUnit">The unit to convert from.</param>
		/// <returns>The conversion result in string format.</returns>
		public static string ConvertTo(GraphicsUnit graphicsUnit)
		{
			return (string)m_converter.ConvertTo(
				graphicsUnit, 
				typeof(string)
				);
		}

		/// <summary>
		/// Converts from a string to a graphics unit.
		/// </summary>
		/// <param name="value">The string value to convert.</param>
		/// <returns>The conversion result.</returns>
		public static GraphicsUnit ConvertFrom(string value)
		{
			// Casting to object picks the object overload instead of calling this method again.
			return ConvertFrom((object)value);
		}

		/// <summary>
		/// Converts from a previously converted string value back to a 
		/// graphics unit.
		/// </summary>
		/// <param name="value">The previously converted value to convert from.</param>
		/// <returns>The conversion result.</returns>
		public static GraphicsUnit ConvertFrom(object value)
		{
			// The unboxing cast throws when the converter returns null or a different type.
			return (GraphicsUnit)m_converter.ConvertFrom(value);
		}
	}
}

using System;
using System.ComponentModel;
using SimpleCoversheet.Controls.TypeConverters;

namespace SimpleCoversheet.Controls.PropertyDescriptors
{
	/// <summary>
	/// BooleanDisplayNamePropertyDescriptor - localized property descriptor that uses the localized boolean converter.
	/// </summary>
	public class BooleanDisplayNamePropertyDescriptor : DisplayNamePropertyDescriptor
	{
		// Fields
		private TypeConverter m_converter;

		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanDisplayNamePropertyDescriptor"/> class.
		/// </summary>
		/// <param name="pd">The wrapped property descriptor.</param>
		public BooleanDisplayNamePropertyDescriptor(PropertyDescriptor pd)
			: base(pd)
		{
			// There is one converter per descriptor. It replaces whatever converter the wrapped
			// property declares, so values always show as localized words.
			m_converter = new BooleanTypeConverter();
		}

		/// <summary>
		/// Gets the type converter for this property.
		/// </summary>
		public override TypeConverter Converter
		{
			get
			{
				return m_converter;
			}
		}
	}
}

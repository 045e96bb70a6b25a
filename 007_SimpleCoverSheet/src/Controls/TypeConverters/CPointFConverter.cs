/*
 * Lets the property grid show a PointF as the text "x; y" and parse typed text back into a point.
 * It also expands the point into X and Y children, and edits to those build a new point through
 * CreateInstance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// Converts a control's PointF position to and from "x; y", the form SizeFTypeConverter uses
	/// for sizes, and expands it to X and Y in the property grid.
	/// </summary>
	public class CPointFConverter : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string s)
			{
				try
				{
					// Parts after the second are ignored, and the numbers are read in the thread's
					// current culture, so "1,5; 2" gives (1.5, 2) where the comma is the decimal
					// mark.
					string[] values = s.Split(';');
					return new PointF(Convert.ToSingle(values[0]), Convert.ToSingle(values[1]));
				}
				catch
				{
					// A missing second part and an unreadable number both end up here as the same
					// localized error.
					throw new ApplicationException(ControlsLocalizer.Error_UnableToCast);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is PointF point && destinationType == typeof(string))
				return point.X.ToString() + "; " + point.Y.ToString();
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			return new PointF((float)propertyValues["X"], (float)propertyValues["Y"]);
		}
	}
}

using System.Drawing;

namespace SimpleCoversheet.Controls.TypeConverters
{
	/// <summary>
	/// Converts the colors of the controls to and from their names in the property grid.
	/// </summary>
	public class ColorTypeConverter : ColorConverter
	{
	}
}

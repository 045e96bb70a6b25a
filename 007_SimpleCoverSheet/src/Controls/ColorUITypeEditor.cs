using System.Drawing.Design;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// Edits a color property in the property grid with the color picker drop-down.
	/// </summary>
	public class ColorUITypeEditor : ColorEditor
	{
	}
}

using System.Windows.Forms;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// Callback that receives the paint arguments for one drawing pass. It is internal, so it is
	/// not part of the public control surface.
	/// </summary>
	internal delegate void DrawDelegate(PaintEventArgs e);

	/// <summary>
	/// Specifies the orientation of a ruler.
	/// </summary>
	public enum enumOrientation
	{
		/// <summary>
		/// Horizontal ruler.
		/// </summary>
		orHorizontal = 0,
		/// <summary>
		/// Vertical ruler.
		/// </summary>
		orVertical = 1
	}

	/// <summary>
	/// Specifies the alignment of a ruler.
	/// </summary>
	public enum enumRulerAlignment
	{
		/// <summary>
		/// Aligned to the top or the left side.
		/// </summary>
		raTopOrLeft = 0,
		/// <summary>
		/// Aligned to the middle.
		/// </summary>
		raMiddle = 1,
		/// <summary>
		/// Aligned to the bottom or the right side.
		/// </summary>
		raBottomOrRight = 2
	}
}

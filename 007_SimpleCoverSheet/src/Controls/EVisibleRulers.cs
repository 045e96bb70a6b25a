namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// Specifies the display mode of the CRuler control.
	/// </summary>
	public enum EVisibleRulers
	{
		/// <summary>
		/// Display no ruler.
		/// </summary>
		scsVisibleNone = 0,
		/// <summary>
		/// Display horizontal ruler only.
		/// </summary>
		scsVisibleHorizontal = 1,
		/// <summary>
		/// Display vertical ruler only.
		/// </summary>
		scsVisibleVertical = 2,
		/// <summary>
		/// Display both rulers (vertical and horizontal) 
		/// </summary>
		scsVisibleBoth = 3
	}
}

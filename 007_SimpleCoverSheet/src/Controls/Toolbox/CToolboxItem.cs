using System;

namespace SimpleCoversheet.Controls.Toolbox
{
	/// <summary>
	/// An item of the designer's toolbox. The toolbox itself belongs to the designer program,
	/// which is not part of this library; here the item is only named by the toolbox events.
	/// </summary>
	public class CToolboxItem
	{
	}

	/// <summary>
	/// A tab of the designer's toolbox, named by the tab events.
	/// </summary>
	public class ToolBoxTab
	{
	}

	/// <summary>
	/// Arguments of <see cref="RenameFinishedHandler"/>.
	/// </summary>
	public class CRenameFinishedEventArgs : EventArgs
	{
	}
}

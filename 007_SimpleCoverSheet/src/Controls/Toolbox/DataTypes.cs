using System;
using System.Windows.Forms;

namespace SimpleCoversheet.Controls.Toolbox
{
    // Events exposed by the items
    public delegate void ItemMouseEventHandler(CToolboxItem sender, MouseEventArgs e);
    public delegate void ItemKeyEventHandler(CToolboxItem sender, KeyEventArgs e);
    public delegate void ItemKeyPressEventHandler(CToolboxItem sender, KeyPressEventArgs e);
    public delegate void RenameFinishedHandler(CToolboxItem sender, CRenameFinishedEventArgs e);
    public delegate void PreDragDropHandler(CToolboxItem sender, CPreDragDropEventArgs e);
    public delegate void DragDropFinishedHandler(CToolboxItem sender, DragDropEffects e);
    public delegate void ItemSelectionChangedHandler(CToolboxItem sender, EventArgs e);

    // Events exposed by the tabs
    public delegate void TabMouseEventHandler(ToolBoxTab sender, MouseEventArgs e);
    public delegate void TabSelectionChangedHandler(ToolBoxTab sender, EventArgs e);

    // Events exposed by the structure as a whole
    public delegate void LayoutFinished();
    public delegate void XmlSerializerHandler(CToolboxItem sender, CXmlSerializationEventArgs e);

    // Possibility to switch between different views
    [Serializable()]
    public enum ViewMode
    {
        /// <summary>
        /// Implicit values are LargeIcons = 0, SmallIcons = 1 and List = 2. Reordering the members
        /// changes these numbers.
        /// </summary>
        LargeIcons, SmallIcons, List
    }

    // Describes the possible position of text in the item
    [Serializable()]
    public enum TextPosition
    {
        /// <summary>
        /// Implicit values are Top = 0, Bottom = 1 and Hidden = 2, so the member order fixes the
        /// numbers.
        /// </summary>
        Top, Bottom, Hidden
    }

    // Describes the possible scroll directions
    [Serializable()]
    public enum ScrollDirection
    {
        /// <summary>
        /// Numbering starts at 3, giving Left = 3, Right = 4, Up = 5 and Down = 6.
        /// </summary>
        Left = 3, Right, Up, Down
    }
}

using System;
using System.Windows.Forms;

namespace SimpleCoversheet.Controls.Toolbox
{
	/// <summary>
	/// This class holds the information contained in the CPreDragDropEventArgs event.  This
	/// event is fired prior to a drag and drop operation occurring.
	/// </summary>
	public class CPreDragDropEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are set only in the constructor and exposed read-only. Handlers can fill the
		/// data object but cannot swap it or the dragged object.
		/// </summary>
		private System.Windows.Forms.DataObject m_doDataObject;
		private object m_oObject;

		/// <summary>
		/// This property returns a reference to the data object that will be passed along with
		/// the drag & drop operation.  This object allows you to add multiple pieces of information
		/// in various formats.  At a minimum, when the drag & drop operation is fired, your object
		/// should be listed as one of the pieces of information in the data object.
		/// </summary>
		public DataObject DataObject
		{
			// Handlers add their formats to this same DataObject instance, so everything they add
			// travels with the drag.
			get
			{
				return m_doDataObject;
			}
		}

		/// <summary>
		/// This property returns the object that will be dragged when the drag operation is started.
		/// </summary>
		public object DragObject
		{
			get
			{
				return m_oObject;
			}
		}

		/// <summary>
		/// This constructor is used to initializes arguments for the CPreDragDropEventArgs event.
		/// </summary>
		/// <param name="d">This is the DataObject that will be passed along with the drag & drop
		/// operation</param>
		/// <param name="o">This is the object that will be dragged when the drag & drop operation
		/// is started.</param>
		public CPreDragDropEventArgs(System.Windows.Forms.DataObject d, object o)
		{
			// Neither argument is checked, so a null reaches handlers as it is.
			m_doDataObject = d;
			m_oObject = o;
		}
	}
}

using System;
using System.Collections;
using System.Diagnostics;

namespace SimpleCoversheet.Controls.Toolbox
{

	/// <summary>
	/// Contains a list of toolbox items
	/// </summary>
	[Serializable, DebuggerStepThrough()]
	public class CToolBoxItemCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new ToolBoxItemCollection
		/// </summary>
		public CToolBoxItemCollection() {}

		/// <summary>
		/// Gets or sets the object stored in this collection at the index
		/// </summary>
		public CToolboxItem this[int index]
		{
			get
			{
				// The cast throws if something other than a CToolboxItem was stored through the
				// untyped IList interface.
				return (CToolboxItem)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds the item to the list of items
		/// </summary>
		public int Add(CToolboxItem item)
		{
			// Add, Insert and Remove go straight to InnerList, so CollectionBase's OnInsert,
			// OnRemove and OnValidate hooks do not run. The indexer's setter uses List, so it does
			// run them.
			return InnerList.Add(item);
		}

		/// <summary>
		/// Inserts the item into the listof items at the specified index
		/// </summary>
		public void Insert(int index, CToolboxItem item)
		{
			InnerList.Insert(index, item);
		}

		/// <summary>
		/// Removes the item from the collection
		/// </summary>
		public void Remove(CToolboxItem item)
		{
			// Removing an item that is not in the list does nothing.
			InnerList.Remove(item);
		}

		/// <summary>
		/// Returns the index of the item specified
		/// </summary>
		public int IndexOf(CToolboxItem item)
		{
			return InnerList.IndexOf(item);
		}

		/// <summary>
		/// Returns true if the collection contains the item; 
		/// false otherwise.
		/// </summary>
		public bool Contains(CToolboxItem item)
		{
			return InnerList.Contains(item);
		}
	}
}

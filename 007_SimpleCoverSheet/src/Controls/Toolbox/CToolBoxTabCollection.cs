using System;
using System.Collections;
using SimpleCoversheet.Controls;

namespace SimpleCoversheet.Controls.Toolbox
{
	/// <summary>
	/// Holds a list of ToolBoxTab objects
	/// </summary>
	[Serializable()]
	public class CToolBoxTabCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new ToolBoxTabCollection
		/// </summary>
		public CToolBoxTabCollection() {}

		/// <summary>
		/// Gets or sets the ToolBoxTab at the specified index
		/// </summary>
		public ToolBoxTab this[int index]
		{
			get
			{
				return (ToolBoxTab)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds the ToolBoxTab to the collection
		/// </summary>
		public int Add(ToolBoxTab tab)
		{
			// Add, Insert and Remove use InnerList directly, so CollectionBase's validation and
			// change hooks are bypassed. Only the indexer's setter runs them.
			return InnerList.Add(tab);
		}

		/// <summary>
		/// Inserts the tab at the specified index
		/// </summary>
		public void Insert(int index, ToolBoxTab tab)
		{
			InnerList.Insert(index, tab);
		}

		/// <summary>
		/// Removes the tab from the collection
		/// </summary>
		public void Remove(ToolBoxTab tab)
		{
			InnerList.Remove(tab);
		}

		/// <summary>
		/// Gets the index of the tab
		/// </summary>
		public int IndexOf(ToolBoxTab tab)
		{
			// Matches by reference, while Contains uses Equals. Returns -1 when the tab is absent
			// or the list is empty.
			int index = -1;
			for ( int i = 0; i < InnerList.Count; i ++ )
			{
				if ( InnerList[i] == tab )
				{
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// Returns true if the collection contains the tab, false otherwise.
		/// </summary>
		public bool Contains(ToolBoxTab tab)
		{
			return InnerList.Contains(tab);
		}
	}
}

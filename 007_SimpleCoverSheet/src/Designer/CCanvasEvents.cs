/*
 * Event argument types for the designer canvas: one carries the point where a context menu was
 * requested and the other the point where a selection began. Neither type has a setter, so the
 * point is fixed once the object is constructed.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace SimpleCoverSheet.Designer
{
	public class CContextMenuRequestedEventArgs : EventArgs
	{
		private Point m_ptPoint;
		public Point Point { get { return m_ptPoint; } }

		public CContextMenuRequestedEventArgs( int x, int y )
		{ m_ptPoint = new Point(x, y); }

		public CContextMenuRequestedEventArgs( Point point )
		{ m_ptPoint = point; }
	}

	public class CSelectionStartedEvenArgs : EventArgs
	{
		private Point m_ptSelectionStartPoint;
		public Point SelectionStart { get { return m_ptSelectionStartPoint; } }
		public CSelectionStartedEvenArgs( Point selectionStartPoint )
		{ m_ptSelectionStartPoint = selectionStartPoint; }
	}
}

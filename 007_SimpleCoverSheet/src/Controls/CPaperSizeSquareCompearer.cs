/*
 * Orders CPaperSize values by area, with null before any size and two nulls equal.
 */
using System.Collections.Generic;

namespace SimpleCoversheet.Controls
{
	public class CPaperSizeSquareCompearer : IComparer<CPaperSize>
	{
		#region IComparer<CPaperSize> Members

		public int Compare(CPaperSize x, CPaperSize y)
		{
			if (x == null)
			{
				if (y == null)
					return 0;
				else
					return -1;
			}
			else
			{
				if (y == null)
					return 1;
				else
				{
					int xSquare = x.Width * x.Height;
					int ySquare = y.Width * y.Height;
					// Example: 10x20 compared with 15x10 gives 200 − 150 = 50, so the first one
					// sorts after.
					return xSquare - ySquare;
				}
			}
		}

		#endregion
	}
}

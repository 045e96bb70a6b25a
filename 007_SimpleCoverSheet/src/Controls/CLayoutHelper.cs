using System;
using Drawing = System.Drawing;
using System.Windows.Forms;
using SimpleCoversheet.Controls;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// Maps ContentAlignment to TextFormatFlags and pads or sizes rectangles. Each alignment
	/// constant ORs the three ContentAlignment values of one row or column: top is TopLeft 1 |
	/// TopCenter 2 | TopRight 4 = 7, and left is 1 | 16 | 256 = 273.
	/// </summary>
	internal class CLayoutHelper
	{
		#region "Layout members for ContentAlignment enumeration"
		/// <summary>
		/// Top arrangement alignment.
		/// </summary>
		public const int INT_ALIGNMENT_TOP    = 7;
		/// <summary>
		/// Middle arrangement alignment.
		/// </summary>
		public const int INT_ALIGNMENT_MIDDLE = 112;
		/// <summary>
		/// Bottom arrangement alignment.
		/// </summary>
		public const int INT_ALIGNMENT_BOTTOM = 1792;
		/// <summary>
		/// Left arrangement alignment.
		/// </summary>
		public const int INT_ALIGNMENT_LEFT   = 273;
		/// <summary>
		/// Center arrangement alignment.
		/// </summary>
		public const int INT_ALIGNMENT_CENTER = 546;
		/// <summary>
		/// Right arrangement alignment.
		/// </summary>
		public const int INT_ALIGNMENT_RIGHT  = 1092;
		#endregion

		#region "Predefined static members"
		/// <summary>
		/// Contracts rectangle.
		/// </summary>
		/// <param name="rect">Rectangle to contract.</param>
		/// <param name="padding">Padding useful to compute contraction.</param>
		/// <returns>Contracted rectangle.</returns>
		public static Drawing.Rectangle DeflateRect( Drawing.Rectangle rect, Padding padding )
		{
			// There is no clamping, so padding wider than the rectangle leaves a negative width or
			// height. Padding of 5 on each side turns (10,10,100,50) into (15,15,90,40).
			rect.X += padding.Left;
			rect.Y += padding.Top;

			rect.Width -= padding.Horizontal;
			rect.Height -= padding.Vertical;

			return rect;
		}

		/// <summary>
		/// Expands rectangle.
		/// </summary>
		/// <param name="rect">Rectangle to expand.</param>
		/// <param name="padding">Padding useful to compute expanding.</param>
		/// <returns>Expanded rectangle.</returns>
		public static Drawing.Rectangle InflateRect( Drawing.Rectangle rect, Padding padding )
		{
			// Exact inverse of DeflateRect for the same padding: (15,15,90,40) with padding 5
			// returns to (10,10,100,50).
			rect.X -= padding.Left;
			rect.Y -= padding.Top;

			rect.Width += padding.Horizontal;
			rect.Height += padding.Vertical;

			return rect;
		}

		public static TextFormatFlags GetTextFormatFlags( Drawing.ContentAlignment alignment )
		{
			// Top and left have no flag of their own and come out as Default, the zero value.
			// MiddleRight (64) gives VerticalCenter | Right.
			return CLayoutHelper.GetTextVerticalAlignment( alignment ) | CLayoutHelper.GetTextHorizontalAlignment( alignment );
		}

		/// <summary>
		/// Intersects one size with another.
		/// </summary>
		/// <param name="size1">First size.</param>
		/// <param name="size2">Second size.</param>
		/// <returns>Intersect of two sizes.</returns>
		public static Drawing.Size IntersectSizes( Drawing.Size size1, Drawing.Size size2 )
		{
			// Works per dimension, so (100,20) and (50,40) give (50,20), which may equal neither
			// input.
			return new Drawing.Size( Math.Min( size1.Width, size2.Width ), Math.Min( size1.Height, size2.Height ) );
		}


		/// <summary>
		/// Unions one size with another.
		/// </summary>
		/// <param name="size1">First size.</param>
		/// <param name="size2">Second size.</param>
		/// <returns>Union of two sizes.</returns>
		public static Drawing.Size UnionSizes( Drawing.Size size1, Drawing.Size size2 )
		{
			// Works per dimension, so (100,20) and (50,40) give (100,40).
			return new Drawing.Size( Math.Max( size1.Width, size2.Width ), Math.Max( size1.Height, size2.Height ) );
		}
		#endregion

		#region "Private helpers"
		/// <summary>
		/// A top-only alignment returns Default. If middle and bottom bits are both set, middle
		/// wins.
		/// </summary>
		private static TextFormatFlags GetTextVerticalAlignment( Drawing.ContentAlignment alignment )
		{
			TextFormatFlags flag = TextFormatFlags.Default;

			//dealing with vertical alignments
			if( ( (int)alignment & INT_ALIGNMENT_MIDDLE ) > 0 )
				flag = TextFormatFlags.VerticalCenter;
			else if( ( (int)alignment & INT_ALIGNMENT_BOTTOM ) > 0 )
				flag = TextFormatFlags.Bottom;

			return flag;
		}

		private static TextFormatFlags GetTextHorizontalAlignment( Drawing.ContentAlignment alignment )
		{
			TextFormatFlags flag = TextFormatFlags.Default;

			//dealing with horizontal alignments
			if( ( (int)alignment & INT_ALIGNMENT_CENTER ) > 0 )
				flag = TextFormatFlags.HorizontalCenter;
			else if( ( (int)alignment & INT_ALIGNMENT_RIGHT ) > 0 )
				flag = TextFormatFlags.Right;

			return flag;
		}
		#endregion
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// A ruler beside the design page. It draws the page's measure units (ScaleMode) with zero at
	/// the target panel's edge, a numbered major mark every MajorInterval units, Divisions
	/// minor marks between, and, when MouseTrackingOn, a line at the mouse over the target panel.
	/// </summary>
	public class CRulerControl : Control, IMessageFilter
	{
		private GraphicsUnit m_scaleMode = GraphicsUnit.Millimeter;
		private Control m_targetPanel;
		private bool m_bMouseTrackingOn;
		private int m_iMousePosition = -1;

		public CRulerControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		/// <summary>Draws the units at their real size on the screen (by its DPI) rather than at 96 DPI.</summary>
		public bool ActualSize { get; set; } = true;
		/// <summary>Length of the minor marks as a fraction (1/factor) of the ruler's depth.</summary>
		public int DivisionMarkFactor { get; set; } = 5;
		/// <summary>Number of divisions between two major marks.</summary>
		public int Divisions { get; set; } = 5;
		/// <summary>Units between two numbered major marks.</summary>
		public int MajorInterval { get; set; } = 100;
		/// <summary>Length of the middle mark as a fraction (1/factor) of the ruler's depth.</summary>
		public int MiddleMarkFactor { get; set; } = 3;
		/// <summary>Pixels before the ruler's own start (the other ruler's depth).</summary>
		public int StartPadding { get; set; }
		public bool VerticalNumbers { get; set; } = true;
		public enumOrientation Orientation { get; set; }
		public enumRulerAlignment RulerAlignment { get; set; }
		public Color RulerBackColor { get; set; } = SystemColors.Window;
		/// <summary>Value at the zero point.</summary>
		public double StartValue { get; set; }
		public float ZoomFactor { get; set; } = 1F;

		/// <summary>
		/// The measure units; choosing them also sets a major interval that suits them.
		/// </summary>
		public GraphicsUnit ScaleMode
		{
			get { return m_scaleMode; }
			set
			{
				m_scaleMode = value;
				switch (value)
				{
					case GraphicsUnit.Millimeter: MajorInterval = 10; break;
					case GraphicsUnit.Inch: MajorInterval = 1; break;
					case GraphicsUnit.Point: MajorInterval = 72; break;
					default: MajorInterval = 100; break;
				}
				Invalidate();
			}
		}

		/// <summary>The panel whose edge is the ruler's zero; the ruler follows its moves.</summary>
		[Browsable(false)]
		public Control TargetPanel
		{
			get { return m_targetPanel; }
			set
			{
				if (m_targetPanel != null)
					m_targetPanel.LocationChanged -= TargetPanel_Changed;
				m_targetPanel = value;
				if (m_targetPanel != null)
					m_targetPanel.LocationChanged += TargetPanel_Changed;
				Invalidate();
			}
		}

		public bool MouseTrackingOn
		{
			get { return m_bMouseTrackingOn; }
			set
			{
				if (m_bMouseTrackingOn == value)
					return;
				m_bMouseTrackingOn = value;
				if (value)
					Application.AddMessageFilter(this);
				else
					Application.RemoveMessageFilter(this);
				m_iMousePosition = -1;
				Invalidate();
			}
		}

		private void TargetPanel_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>Pixels of one unit of ScaleMode, zoom included.</summary>
		public float PixelsPerUnit
		{
			get
			{
				float dpi = 96F;
				if (ActualSize)
					using (Graphics g = CreateGraphics())
						dpi = Orientation == enumOrientation.orHorizontal ? g.DpiX : g.DpiY;
				return CUtils.Convert(m_scaleMode, GraphicsUnit.Pixel, 1F, dpi) * ZoomFactor;
			}
		}

		/// <summary>Pixel of the ruler where the value StartValue stands.</summary>
		private int ZeroPixel()
		{
			int zero = StartPadding;
			if (m_targetPanel != null && m_targetPanel.IsHandleCreated && IsHandleCreated)
			{
				Point target = m_targetPanel.PointToScreen(Point.Empty);
				Point own = PointToScreen(Point.Empty);
				zero = Orientation == enumOrientation.orHorizontal ? target.X - own.X : target.Y - own.Y;
			}
			return zero;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			bool horizontal = Orientation == enumOrientation.orHorizontal;
			int length = horizontal ? Width : Height;
			int depth = horizontal ? Height : Width;
			using (Brush back = new SolidBrush(RulerBackColor))
				g.FillRectangle(back, ClientRectangle);

			float unit = PixelsPerUnit;
			int divisions = Math.Max(1, Divisions);
			float step = unit * MajorInterval / divisions;
			if (step < 2F)
				return;
			int zero = ZeroPixel();
			int first = (int)Math.Floor(-zero / step);
			using (Pen pen = new Pen(ForeColor))
			using (Brush text = new SolidBrush(ForeColor))
			{
				for (int i = first; zero + i * step <= length; i++)
				{
					float pos = zero + i * step;
					int mark;
					if (i % divisions == 0)
						mark = depth;
					else if (divisions % 2 == 0 && i % divisions == divisions / 2)
						mark = depth / Math.Max(1, MiddleMarkFactor);
					else
						mark = depth / Math.Max(1, DivisionMarkFactor);
					DrawMark(g, pen, pos, mark, depth, horizontal);
					if (i % divisions == 0)
					{
						string number = (StartValue + (double)i / divisions * MajorInterval).ToString();
						if (horizontal)
							g.DrawString(number, Font, text, pos + 1, 0);
						else if (VerticalNumbers)
							using (StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical))
								g.DrawString(number, Font, text, 0, pos + 1, format);
						else
							g.DrawString(number, Font, text, 0, pos + 1);
					}
				}
				if (m_bMouseTrackingOn && m_iMousePosition >= 0)
					DrawMark(g, Pens.Red, m_iMousePosition, depth, depth, horizontal);
			}
		}

		private void DrawMark(Graphics g, Pen pen, float pos, int mark, int depth, bool horizontal)
		{
			int start;
			switch (RulerAlignment)
			{
				case enumRulerAlignment.raTopOrLeft: start = 0; break;
				case enumRulerAlignment.raMiddle: start = (depth - mark) / 2; break;
				default: start = depth - mark; break;
			}
			if (horizontal)
				g.DrawLine(pen, pos, start, pos, start + mark);
			else
				g.DrawLine(pen, start, pos, start + mark, pos);
		}

		/// <summary>Follows the mouse over the target panel.</summary>
		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg == (int)Msg.WM_MOUSEMOVE && IsHandleCreated)
			{
				Point own = PointToClient(Cursor.Position);
				int position = Orientation == enumOrientation.orHorizontal ? own.X : own.Y;
				if (position != m_iMousePosition)
				{
					m_iMousePosition = position;
					Invalidate();
				}
			}
			else if (m.Msg == (int)Msg.WM_MOUSELEAVE || m.Msg == (int)Msg.WM_NCMOUSELEAVE)
			{
				m_iMousePosition = -1;
				Invalidate();
			}
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				MouseTrackingOn = false;
			base.Dispose(disposing);
		}
	}
}

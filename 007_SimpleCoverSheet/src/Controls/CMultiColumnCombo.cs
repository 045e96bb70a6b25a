#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Diag = Simple.FileFunctions.Diag;

#endregion

namespace SimpleCoversheet.Controls
{
    /// <summary>
    /// A drop down list (combo) that displays multiple columns, and can 
    /// have columns sized through dragging the column lines in the 
    /// header.
    /// </summary>
    public class CMultiColumnCombo : ComboBox
    {
        private bool m_DrawColumnSeparationLines = true;
        private Pen m_penSeparatorPen = new Pen(Color.LightGray);
        private ComboColumn[] m_colsComboColumns;

        /// <summary>
        /// Constructor
        /// </summary>
        public CMultiColumnCombo()
        {
            // Owner drawing lets OnDrawItem paint the columns, and the fixed mode gives every item
            // the same height.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes each column's resources. A null DropDownColumns is skipped.
            if (disposing && m_colsComboColumns != null)
            {
                for (int i = 0; i < m_colsComboColumns.Length; i++)
                {
                    m_colsComboColumns[i].Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// An array describing the columns of the DropDown for this combo
        /// </summary>
        public ComboColumn[] DropDownColumns
        {
            get
            {
                return m_colsComboColumns;
            }
            set
            {
                // Compared by reference, so changing entries inside the same array does not
                // repaint.
                if (m_colsComboColumns != value)
                {
                    m_colsComboColumns = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Set to true if you'd like to see the separation lines between
        /// the columns 
        /// </summary>
        public bool DrawColumnSeparationLines
        {
            get
            {
                return m_DrawColumnSeparationLines;
            }
            set
            {
                if (m_DrawColumnSeparationLines != value)
                {
                    m_DrawColumnSeparationLines = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// If the <see cref="DrawColumnSeparationLines"/> is set to <b>true</b>, the
        /// SeparatorPen is used to draw the column separation lines in the drop down part of the 
        /// combo box
        /// </summary>
        /// <value>The separator pen.</value>
        public Pen SeparatorPen
        {
            get
            {
                return m_penSeparatorPen;
            }

            set
            {
                if (m_penSeparatorPen != value)
                {
                    // Null is replaced by a black pen and turns separator lines off, so this
                    // property never returns null.
                    if (value == null)
                    {
                        DrawColumnSeparationLines = false;
                        m_penSeparatorPen = new Pen(Color.Black);
                    }
                    else
                    {
                        m_penSeparatorPen = value;
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Holds information about a column
        /// </summary>
        public class ComboColumn : IDisposable
        {
            private string m_sColumnName;
            private int m_iColumnWidth;
            private PropertyDescriptor m_pdPropertyDescriptor;
            private StringFormat m_sfNewStringFormat;
            private Brush m_brColumnBrush;
            private Brush m_brColumnHighLightBrush;

            public StringFormat StringFormat
            {
                get
                {
                    return m_sfNewStringFormat;
                }

                set
                {
                    m_sfNewStringFormat = value;
                }
            }

            public Brush ColumnHighLightBrush
            {
                get
                {
                    return m_brColumnHighLightBrush;
                }

                set
                {
                    m_brColumnHighLightBrush = value;
                }
            }

            public Brush ColumnBrush
            {
                get
                {
                    return m_brColumnBrush;
                }

                set
                {
                    m_brColumnBrush = value;
                }
            }

            /// <summary>
            /// The name of the column
            /// </summary>
            public string ColumnName
            {
                get
                {
                    return m_sColumnName;
                }
                set
                {
                    m_sColumnName = value;
                }
            }

            /// <summary>
            /// The width of the column in the drop down part of the 
            /// combo box.
            /// </summary>
            public int ColumnWidth
            {
                get
                {
                    return m_iColumnWidth;
                }
                set
                {
                    m_iColumnWidth = value;
                }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="columnName">The column name</param>
            /// <param name="columnWidth">the column width</param>
            public ComboColumn(string columnName, int columnWidth)
            {
                ColumnName = columnName;
                ColumnWidth = columnWidth;
            }

            /// <summary>
            /// Gets the value of the column for this item
            /// </summary>
            /// <param name="item">The item to get the value of for this column</param>
            /// <returns>The string value</returns>
            public string GetValue(Object item)
            {
                string res = null;
                if (item != null)
                {
                    Type itmType = item.GetType();
                    // The descriptor is cached per column and looked up again only when the item
                    // type changes. An unknown ColumnName gives null, which is drawn as no text.
                    if (m_pdPropertyDescriptor == null || itmType != m_pdPropertyDescriptor.ComponentType)
                    {
                        m_pdPropertyDescriptor = TypeDescriptor.GetProperties(item)[ColumnName];
                    }

                    if (m_pdPropertyDescriptor != null)
                    {
                        res = Convert.ToString(m_pdPropertyDescriptor.GetValue(item));
                    }
                }

                return res;
            }

            /// <summary>
            /// Disposes of Brush resources
            /// </summary>
            public void Dispose()
            {
                if (m_brColumnBrush != null)
                {
                    m_brColumnBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws the combo item
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // A disabled combo paints nothing, not even the background.
            if (!Enabled)
                return;

            e.DrawBackground();

            // Index -1 means no item, so only the background is painted.
            if (e.Index < 0)
                return;

            Object item = Items[e.Index];
            const int columnSeparatorWidth = 4;
            int columnStartX = 0;

            if (item == SelectedItem)
            {
                Diag.Verbose(e.Bounds.ToString());
            }

            if (item != null)
            {
                // DropDownColumns must be set before any item is drawn.
                for (int i = 0; i < m_colsComboColumns.Length; i++)
                {
                    // Patch to avoid space at beginning of the control as it is ugly
                    if (e.Bounds.Y == 3 && m_colsComboColumns[i].ColumnName != DisplayMember)
                    {
                        continue;
                    }

                    Rectangle columnPaintRectangle;

                    // In the open list each column gets its own width starting at columnStartX.
                    // When closed, every drawn column uses the whole item bounds.
                    if (DroppedDown == true)
                    {
                        columnPaintRectangle = new Rectangle(columnStartX, e.Bounds.Y, m_colsComboColumns[i].ColumnWidth, e.Bounds.Height);
                    }
                    else
                    {
                        columnPaintRectangle = e.Bounds;
                    }

                    Brush textBrush = null;
                    // Brushes are created from e.ForeColor on first draw and then reused, so later
                    // colour changes do not reach them.
                    if ((e.State & DrawItemState.Selected) > 0)
                    {
                        if (m_colsComboColumns[i].ColumnHighLightBrush == null)
                        {
                            m_colsComboColumns[i].ColumnHighLightBrush = new SolidBrush(e.ForeColor);
                        }

                        textBrush = m_colsComboColumns[i].ColumnHighLightBrush;
                    }
                    else
                    {
                        if (m_colsComboColumns[i].ColumnBrush == null)
                        {
                            m_colsComboColumns[i].ColumnBrush = new SolidBrush(e.ForeColor);
                        }

                        textBrush = m_colsComboColumns[i].ColumnBrush;
                    }
                    if (m_colsComboColumns[i].StringFormat == null)
                    {
                        m_colsComboColumns[i].StringFormat = new StringFormat();
                        m_colsComboColumns[i].StringFormat.Trimming = StringTrimming.EllipsisCharacter;
                    }

                    e.Graphics.DrawString(
                        m_colsComboColumns[i].GetValue(item),
                        e.Font,
                        textBrush,
                        columnPaintRectangle,
                        m_colsComboColumns[i].StringFormat);

                    // With widths 100 and 60 and the 4-pixel gap, the second column starts at
                    // x=104 and its separator line sits at x=102.
                    columnStartX += columnPaintRectangle.Width + columnSeparatorWidth;

                    if (DroppedDown == true && m_DrawColumnSeparationLines == true)
                    {
                        if (e.Bounds.Y != 3)    // Patch to avoid space at beginning of the control as it is ugly
                        {
                            // A separator that would fall outside the item width is not drawn.
                            if (columnStartX < e.Bounds.Width)
                            {
                                e.Graphics.DrawLine(
                                    SeparatorPen,
                                    columnStartX - columnSeparatorWidth / 2,
                                    e.Bounds.Y,
                                    columnStartX - columnSeparatorWidth / 2,
                                    e.Bounds.Bottom);
                            }
                        }
                    }
                }
            }

            // The base call raises DrawItem for other handlers after the columns are painted.
            base.OnDrawItem(e);
        }
    }
}

/*
 * A combo box of fully opaque, non-system named colours, each drawn as a swatch followed by its
 * name. Setting SelectedColor selects the matching entry, or first appends an entry for a colour
 * outside the list. Any change of selection raises SelectedColorChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeConfigurator
{
    /// <summary>
    /// The colour list of CColorComboControl: the named colours, each drawn with its swatch. A
    /// colour that is not in the list (from the colour dialog) is added to it when selected.
    /// </summary>
    public class CColorCombo : ComboBox
    {
        /// <summary>
        /// One entry of the list; DisplayMember "Name" and ValueMember "Color" read it.
        /// </summary>
        public class CColorItem
        {
            public CColorItem(Color color, string name)
            {
                Color = color;
                Name = name;
            }

            public Color Color { get; private set; }
            public string Name { get; private set; }
        }

        public event EventHandler SelectedColorChanged;

        public CColorCombo()
        {
            // Only opaque, non-system known colours are kept, so Transparent (alpha 0) and
            // interface colours such as Control are left out.
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                Color color = Color.FromKnownColor(known);
                if (!color.IsSystemColor && color.A == 255)
                    Items.Add(new CColorItem(color, color.Name));
            }
        }

        /// <summary>
        /// The chosen colour, Color.Empty when none is chosen.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                CColorItem item = SelectedItem as CColorItem;
                return item == null ? Color.Empty : item.Color;
            }
            set
            {
                // An empty colour clears the selection instead of being added as an entry.
                if (value.IsEmpty)
                {
                    SelectedIndex = -1;
                    return;
                }

                CColorItem found = null;
                foreach (CColorItem item in Items)
                {
                    // An exact Color match wins at once. Otherwise the first entry with the same
                    // ARGB value is used, so Color.FromArgb(255, 0, 0), which is not equal to
                    // Color.Red, still selects the Red entry.
                    if (item.Color == value)
                    {
                        found = item;
                        break;
                    }
                    if (found == null && item.Color.ToArgb() == value.ToArgb())
                        found = item;
                }
                // A colour with no ARGB match is appended under its invariant-culture
                // ColorConverter text, and it stays in the list, so later sets of that value find
                // it.
                if (found == null)
                {
                    found = new CColorItem(value, new ColorConverter().ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, value));
                    Items.Add(found);
                }
                SelectedItem = found;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectedColorChanged != null)
                SelectedColorChanged(this, EventArgs.Empty);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                CColorItem item = (CColorItem)Items[e.Index];
                // The swatch is 20 pixels wide, inset 2 pixels on the left, top and bottom, and
                // outlined in black. The name starts 4 pixels to its right.
                Rectangle swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 20, e.Bounds.Height - 4);
                using (Brush brush = new SolidBrush(item.Color))
                    e.Graphics.FillRectangle(brush, swatch);
                e.Graphics.DrawRectangle(Pens.Black, swatch);
                TextRenderer.DrawText(e.Graphics, item.Name, e.Font, new Point(swatch.Right + 4, e.Bounds.Top + 1), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}

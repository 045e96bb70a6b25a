/*
 * Converts lengths between GDI+ measure units and measures drawn text by rendering it. Convert
 * multiplies the value by a factor chosen from the source and target units, using the given dpi
 * only when pixels are involved, and GetPixelRectangle applies it to each part of a rectangle.
 * MeasureString draws the text black on a white 24-bit bitmap and hands that bitmap to
 * GetNonWhitePixelRectangle. That method locks the bits and returns the bounding box of every
 * pixel that is not pure white.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Simple.FileFunctions;
using SimpleCoversheet.Controls.Utils;
using SimpleCoverSheet;
using System.Drawing.Imaging;
using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet
{
    public static class CUtils
    {
        /// <summary>
        /// Imported from user32 so callers can read a virtual key's state directly, without waiting
        /// for a keyboard message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetAsyncKeyState(int key);

        /// <summary>
        /// Converts a value from one measure unit into another
        /// </summary>
        public static float Convert(GraphicsUnit unitsFrom, GraphicsUnit unitsTo, float fromValue, float dpi)
        {
            // Factor applied at the end; starting it at 1 makes every same-unit case return the
            // value unchanged.
            float ret = 1;
            switch (unitsFrom)
            {
                // From inches the factor is the count of target units per inch: 25.4 mm, dpi
                // pixels, 72 points, 300 document units. Every other row is built from these same
                // ratios.
                case GraphicsUnit.Inch:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Inch:
                            break;

                        case GraphicsUnit.Millimeter:
                            ret = 25.4f;
                            break;

                        case GraphicsUnit.Pixel:
                            ret = dpi;
                            break;

                        case GraphicsUnit.Point:
                            ret = 72;
                            break;

                        case GraphicsUnit.Document:
                            ret = 300;
                            break;

                        default:
                            // Display, World and any other unit not listed are rejected here, as
                            // in every other branch.
                            throw new NotSupportedException(ControlsLocalizer.CUtils_ConversionNotSupported);
                    }
                    break;

                case GraphicsUnit.Millimeter:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Millimeter:

                            break;
                        case GraphicsUnit.Inch:
                            // This is 1 / 25.4; the pixel case multiplies it by dpi, so 10 mm at
                            // 96 dpi gives 10 * 0.03937008 * 96 ≈ 37.8 pixels.
                            ret = 0.03937008f;
                            break;
                        case GraphicsUnit.Pixel:
                            ret = 0.03937008f * dpi;
                            break;
                        case GraphicsUnit.Point:
                            // 72 / 25.4 points per millimeter; the Document factor below is 300 /
                            // 25.4.
                            ret = 2.8346457f;
                            break;
                        case GraphicsUnit.Document:
                            ret = 11.811024f;
                            break;

                        default:
                            throw new NotSupportedException(ControlsLocalizer.CUtils_ConversionNotSupported);
                    }
                    break;

                case GraphicsUnit.Pixel:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Pixel:
                            break;
                        case GraphicsUnit.Inch:
                            // Pixel-based factors divide by dpi; because the arithmetic is float,
                            // a dpi of 0 yields an infinite or NaN result instead of an exception.
                            ret = 1 / dpi;
                            break;
                        case GraphicsUnit.Millimeter:
                            ret = 1 / dpi * 25.4f;
                            break;
                        case GraphicsUnit.Point:
                            ret = 72 / dpi;
                            break;
                        case GraphicsUnit.Document:
                            ret = 300 / dpi;
                            break;
                        default:
                            throw new NotSupportedException(ControlsLocalizer.CUtils_ConversionNotSupported);
                    }
                    break;

                case GraphicsUnit.Point:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Point:
                            break;

                        case GraphicsUnit.Inch:
                            // 1 / 72 inch and 25.4 / 72 mm per point.
                            ret = 0.013888889f;
                            break;

                        case GraphicsUnit.Millimeter:
                            ret = 0.35277778f;
                            break;

                        case GraphicsUnit.Pixel:
                            ret = dpi / 72;
                            break;

                        case GraphicsUnit.Document:
                            // 300 / 72 document units per point.
                            ret = 4.1666665f;
                            break;

                        default:
                            throw new NotSupportedException(ControlsLocalizer.CUtils_ConversionNotSupported);
                    }

                    break;
                case GraphicsUnit.Document:
                    switch (unitsTo)
                    {
                        case GraphicsUnit.Document:
                            break;

                        case GraphicsUnit.Inch:
                            // Inverses of the inch row: 1 / 300 inch and 25.4 / 300 mm per
                            // document unit, while points use 72 / 300 = 0.24.
                            ret = 0.0033333334f;
                            break;

                        case GraphicsUnit.Millimeter:
                            ret = 0.08466666f;
                            break;

                        case GraphicsUnit.Pixel:
                            ret = dpi / 300;
                            break;

                        case GraphicsUnit.Point:
                            ret = 0.24f;
                            break;

                        default:
                            throw new NotSupportedException(ControlsLocalizer.CUtils_ConversionNotSupported);
                    }
                    break;

                default:
                    throw new NotSupportedException(ControlsLocalizer.CUtils_ConversionNotSupported);
            }

            // A single multiplication, so the result is linear in fromValue.
            return fromValue * ret;
        }

        /// <summary>
        /// Returns a ratio rather than a converted value: fromDPI / toDPI for Inch and Millimeter,
        /// and 1 for Pixel, Point and every other unit. fromValue is not read.
        /// </summary>
        public static float DPIConvertion(GraphicsUnit sourceUnits, float fromDPI, float toDPI, float fromValue)
        {
            float ret = 1;
            switch (sourceUnits)
            {
                case GraphicsUnit.Inch:
                case GraphicsUnit.Millimeter:
                    ret = fromDPI / toDPI;
                    break;
                case GraphicsUnit.Pixel:
                    break;
                case GraphicsUnit.Point:
                    break;
            }
            return ret;

        }

        /// <summary>
        /// Converts rectangle measured in one units into rectangle measured in pixel units
        /// </summary>
        public static Rectangle GetPixelRectangle(RectangleF rectangleToConver, GraphicsUnit fromMeasureUnits, float DpiX, float DpiY)
        {
            // X and width use DpiX while Y and height use DpiY, so each axis keeps its own
            // resolution. Each of the four numbers is rounded separately with Math.Round, which
            // rounds halves to even: 2.5 becomes 2 and 3.5 becomes 4.
            Point location = new Point((int)Math.Round(Convert(fromMeasureUnits, GraphicsUnit.Pixel, rectangleToConver.Location.X, DpiX), 0),
                                       (int)Math.Round(Convert(fromMeasureUnits, GraphicsUnit.Pixel, rectangleToConver.Location.Y, DpiY), 0));

            Size size = new Size((int)Math.Round(Convert(fromMeasureUnits, GraphicsUnit.Pixel, rectangleToConver.Size.Width, DpiX), 0),
                                 (int)Math.Round(Convert(fromMeasureUnits, GraphicsUnit.Pixel, rectangleToConver.Size.Height, DpiY), 0));

            Rectangle pixelRectangle = new Rectangle(location, size);
            return pixelRectangle;
        }

        /// <summary>
        /// Measures a string having a specified font.
        /// </summary>
        /// <param name="text">The strng to be measured.</param>
        /// <param name="font">The Font object that defines the text format of the string.</param>
        /// <param name="exactMeasure">Whether exact measuring with trimming to the actual text boundaries should be used.</param>
        /// <returns>The calculated size of the string.</returns>
        public static Size MeasureString(string text, Font font, bool exactMeasure)
        {
            // Font size in pixels at a fixed 96 dpi, rounded up; a 12-point font gives 12 * 96 /
            // 72 = 16.
            int fontSizeInPixels = (int)Math.Ceiling(CUtils.Convert(font.Unit, GraphicsUnit.Pixel, font.Size, 96));

            // Null or empty text is replaced by a bar so that something is drawn and a height can
            // be found; the width then reflects the bar, not zero.
            if (String.IsNullOrEmpty(text))
            {
                text = "|";
            }
            else if (text.Trim().Length == 0)
            {
                // Whitespace draws no pixels, so a bar is added on each side to let the scan span
                // the spaces; the returned width includes both bars.
                text = "|" + text + "|";
            }

            // One font height of width per character plus 10 pixels, and two font heights tall;
            // for example "abc" at 16 px gives a 58 by 32 bitmap. Glyphs drawn past the bitmap
            // edge are not measured.
            Size bitmapSize = new Size(text.Length * fontSizeInPixels + 10, fontSizeInPixels * 2);
            Rectangle rect;
            // 24 bpp matches the only format GetNonWhitePixelRectangle accepts; both objects are
            // disposed before the result is used.
            using (Bitmap b = new Bitmap(bitmapSize.Width, bitmapSize.Height, PixelFormat.Format24bppRgb))
            using (Graphics g = Graphics.FromImage(b))
            {
                // The white background matters because the scan treats every pixel that is not
                // pure white as ink, including anti-aliased edges.
                g.Clear(Color.White);
                g.DrawString(text, font, Brushes.Black, PointF.Empty);

                rect = GetNonWhitePixelRectangle(b, new Rectangle(0, 0, b.Width, b.Height));
            }

            if (exactMeasure)
            {
                // Tight box of the drawn pixels, which is Empty (0 by 0) if nothing was drawn.
                return rect.Size;
            }

            // Otherwise the height is at least one font height, so a short glyph such as a dash
            // does not produce a tiny line height.
            return new Size(rect.Width, Math.Max(fontSizeInPixels, rect.Height));
        }

        /// <summary>
        /// Expects a 24 bpp bitmap whose rows are stored top-down; returns Rectangle.Empty when
        /// every scanned pixel is pure white.
        /// </summary>
        public static unsafe Rectangle GetNonWhitePixelRectangle(Bitmap bmp, Rectangle searchRectangle)
        {
            if (bmp.PixelFormat != PixelFormat.Format24bppRgb)
            {
                throw new NotSupportedException("Only bitmaps with pixel format Format24bppRgb are supported.");
            }

            Rectangle resultRectangle = Rectangle.Empty;

            BitmapData bmpData = bmp.LockBits(searchRectangle,
                                              ImageLockMode.ReadOnly,
                                              bmp.PixelFormat);

            // A negative stride means the rows run bottom-up, which the pointer arithmetic below
            // does not handle.
            if (bmpData.Stride < 0)
            {
                throw new NotSupportedException("Negative stride is not supported.");
            }

            try
            {
                // Raw pointer to the first locked row; this requires the assembly to be compiled
                // with unsafe code enabled.
                byte* basePointer = (byte*)bmpData.Scan0.ToPointer();

                // Columns are clipped to the bitmap width, while rows are scanned from 0 to the
                // bitmap height.
                int left = Math.Max(searchRectangle.X, 0);
                int right = Math.Min(searchRectangle.Width + searchRectangle.X, bmp.Width);

                int bottom = Math.Min(searchRectangle.Y + searchRectangle.Height, bmp.Height);

                // Sentinels: minX of -1 means nothing has been found yet, minY starts below any
                // row and maxY above none, so the first hit sets them all.
                int minX = -1,
                    minY = bottom + 1,
                    maxX = 0,
                    maxY = -1;

                for (int dx = left; dx < right; dx++)
                {
                    // Each column starts with all bits set. ANDing the blue, green and red bytes
                    // keeps 255 only when all three are 255, so any other pixel counts as ink.
                    int sum = 255;

                    for (int dy = 0; dy < bmp.Height; dy++)
                    {
                        int offset = 3 * dx;

                        sum &= (basePointer + dy * bmpData.Stride)[offset]
                             & (basePointer + dy * bmpData.Stride + offset)[1]
                             & (basePointer + dy * bmpData.Stride + offset)[2];

                        if (sum != 255)
                        {
                            // Columns ascend, so the first column with a hit is the leftmost and
                            // the last value written to maxX is the rightmost.
                            if (minX == -1)
                                minX = dx;

                            if (minY > dy)
                                minY = dy;

                            if (maxY < dy)
                                maxY = dy;

                            maxX = dx;

                            // Reset so the next pixel is judged on its own.
                            sum = 255;
                        }
                    }
                }
                // Width and height are inclusive counts; a single ink pixel at (3, 5) yields
                // Rectangle(3, 5, 1, 1).
                if (minX >= 0)
                    resultRectangle = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Bits are unlocked on every path out of the scan. An exception inside the scan is
                // caught above, and the method then returns whatever resultRectangle holds.
                bmp.UnlockBits(bmpData);
            }

            return resultRectangle;
        }
    }

}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FrontEnd.Tests.OCRFineReader
{
    /// <summary>Makes the test inputs: pages of text drawn with System.Drawing at 200 dpi, in a folder of their own.</summary>
    public sealed class Pages : IDisposable
    {
        public const int Dpi = 200;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ocr4-" + Guid.NewGuid().ToString("N"));

        public Pages() { Directory.CreateDirectory(Folder); }

        public string PathOf(string name) { return Path.Combine(Folder, name); }

        /// <summary>A page (A5 at 200 dpi) with the lines drawn from the top left; turned 90 degrees clockwise with sideways.</summary>
        public string Text(string name, string[] lines, bool sideways = false, bool darkHalftone = false)
        {
            const int width = 1160, height = 1650;
            using (var page = sideways ? new Bitmap(height, width, PixelFormat.Format24bppRgb) : new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                page.SetResolution(Dpi, Dpi);
                using (Graphics g = Graphics.FromImage(page))
                using (var font = new Font("DejaVu Sans", 16, GraphicsUnit.Point))
                {
                    g.Clear(Color.White);
                    if (darkHalftone) Halftone(page);
                    if (sideways)
                    {
                        g.TranslateTransform(height, 0);
                        g.RotateTransform(90);
                    }
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    for (int i = 0; i < lines.Length; i++)
                        g.DrawString(lines[i], font, Brushes.Black, 80, 100 + i * 80);
                }
                string path = PathOf(name);
                page.Save(path, ImageFormat.Png);
                return path;
            }
        }

        /// <summary>A form with the values drawn at the given places.</summary>
        public string Form(string name, params Tuple<Point, string>[] fields)
        {
            using (var page = new Bitmap(1160, 800, PixelFormat.Format24bppRgb))
            {
                page.SetResolution(Dpi, Dpi);
                using (Graphics g = Graphics.FromImage(page))
                using (var font = new Font("DejaVu Sans", 16, GraphicsUnit.Point))
                {
                    g.Clear(Color.White);
                    foreach (var f in fields) g.DrawString(f.Item2, font, Brushes.Black, f.Item1);
                }
                string path = PathOf(name);
                page.Save(path, ImageFormat.Png);
                return path;
            }
        }

        /// <summary>A dark dot screen over the whole page, as a printed dark background scans.</summary>
        private static void Halftone(Bitmap page)
        {
            var rect = new Rectangle(0, 0, page.Width, page.Height);
            BitmapData data = page.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            var row = new byte[data.Stride];
            for (int y = 0; y < page.Height; y++)
            {
                for (int x = 0; x < page.Width; x++)
                {
                    // dots of paper white in a field of dark ink, 4 pixels apart
                    byte v = (x % 4 < 2 && y % 4 < 2) ? (byte)235 : (byte)70;
                    row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = v;
                }
                System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            page.UnlockBits(data);
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (Exception) { }
        }
    }
}

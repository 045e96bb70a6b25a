// Stands in for the product's PDF redaction (Simple.ImageEdit.PdfRedactor), not in the repo: finds the
// words of a PDF's text that match patterns (read by PdfPig) and blacks out areas of its pages. A page
// with areas is replaced by its image (rendered by the imaging toolkit's PDF decoder) with the areas
// filled black, so no text or drawing under them is left in the file; other pages are kept as they are.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace Simple.ImageEdit
{
    public static class PdfRedactor
    {
        /// <summary>The resolution pages with areas are rendered at.</summary>
        private const int RenderResolution = 200;

        /// <summary>A page region to black out, in PDF points from the page's top left corner; Page counts from 0.</summary>
        public class Area
        {
            public int Page { get; set; }
            public double Left { get; set; }
            public double Top { get; set; }
            public double Right { get; set; }
            public double Bottom { get; set; }
        }

        /// <summary>A zone given in pixels at the given resolution, as an area in points.</summary>
        public static Area ZoneArea(int page, int left, int top, int right, int bottom, int resolution)
        {
            double scale = resolution > 0 ? 72.0 / resolution : 1.0;
            return new Area { Page = page, Left = left * scale, Top = top * scale, Right = right * scale, Bottom = bottom * scale };
        }

        /// <summary>Each word of the file's text that a match of a pattern covers, in part or whole, as an area.</summary>
        public static List<Area> FindMatches(string fileName, List<Regex> patterns)
        {
            var areas = new List<Area>();
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(fileName))
            {
                foreach (var page in doc.GetPages())
                {
                    var words = new List<UglyToad.PdfPig.Content.Word>(page.GetWords());
                    var text = new StringBuilder();
                    var starts = new List<int>();
                    foreach (var word in words)
                    {
                        if (text.Length > 0) text.Append(' ');
                        starts.Add(text.Length);
                        text.Append(word.Text);
                    }
                    var found = new HashSet<int>();
                    foreach (var pattern in patterns)
                        foreach (Match m in pattern.Matches(text.ToString()))
                            for (int i = 0; i < words.Count; i++)
                                if (starts[i] < m.Index + Math.Max(1, m.Length) && starts[i] + words[i].Text.Length > m.Index) found.Add(i);
                    var list = new List<int>(found);
                    list.Sort();
                    foreach (int i in list)
                    {
                        var box = words[i].BoundingBox;
                        areas.Add(new Area { Page = page.Number - 1, Left = box.Left, Right = box.Right, Top = page.Height - box.Top, Bottom = page.Height - box.Bottom });
                    }
                }
            }
            return areas;
        }

        /// <summary>Blacks out the areas in the file and saves it in place; returns how many areas were applied.</summary>
        public static int Apply(string fileName, List<Area> areas)
        {
            byte[] original = File.ReadAllBytes(fileName);
            int applied = 0;
            using (var source = PdfReader.Open(new MemoryStream(original), PdfDocumentOpenMode.Import))
            using (var output = new PdfSharp.Pdf.PdfDocument())
            {
                for (int p = 0; p < source.PageCount; p++)
                {
                    var onPage = areas.FindAll(a => a.Page == p);
                    if (onPage.Count == 0) { output.AddPage(source.Pages[p]); continue; }
                    var pdfPage = source.Pages[p];
                    double width = pdfPage.Width.Point, height = pdfPage.Height.Point;
                    Atalasoft.Imaging.AtalaImage image;
                    using (var ms = new MemoryStream(original))
                        image = new Atalasoft.Imaging.Codec.Pdf.PdfDecoder { Resolution = RenderResolution }.Read(ms, p, null);
                    var png = new MemoryStream();
                    using (image)
                    using (var bmp = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        using (var page = image.ToBitmap())
                        using (var g = Graphics.FromImage(bmp))
                        {
                            g.DrawImage(page, 0, 0, image.Width, image.Height);
                            double sx = image.Width / width, sy = image.Height / height;
                            foreach (var a in onPage)
                            {
                                g.FillRectangle(Brushes.Black, (float)(Math.Min(a.Left, a.Right) * sx), (float)(Math.Min(a.Top, a.Bottom) * sy),
                                    (float)(Math.Abs(a.Right - a.Left) * sx), (float)(Math.Abs(a.Bottom - a.Top) * sy));
                                applied++;
                            }
                        }
                        bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    png.Position = 0;
                    var newPage = output.AddPage();
                    newPage.Width = XUnit.FromPoint(width);
                    newPage.Height = XUnit.FromPoint(height);
                    using (var ximage = XImage.FromStream(png))
                    using (var gfx = XGraphics.FromPdfPage(newPage))
                        gfx.DrawImage(ximage, 0, 0, width, height);
                }
                string temp = fileName + ".redact.tmp";
                output.Save(temp);
                File.Copy(temp, fileName, true);
                File.Delete(temp);
            }
            return applied;
        }
    }
}

// Stands in for the rest of the product's image-file library (Simple.ImageEdit), not in the repo:
// the PDF decoder with a password, the imaging licence set-up, translated PDFs (OcrAnnotations,
// PdfRedactor, PdfAConverter and ExifProperties have files of their own).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Simple.FileFunctions;

namespace Simple.ImageEdit
{
    /// <summary>
    /// Decodes PDF pages through the imaging toolkit's PDF decoder. With a Password a protected file
    /// is opened by the toolkit's PDF document with it (a wrong one is refused there) and its pages
    /// are read from the opened copy.
    /// </summary>
    public class AdvancedPdfDecoder : Atalasoft.Imaging.Codec.Pdf.PdfDecoder
    {
        public string Password { get; set; } = string.Empty;

        public override ImageInfo GetImageInfo(Stream stream) { return base.GetImageInfo(Opened(stream)); }

        public override AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress) { return base.Read(Opened(stream), frameIndex, progress); }

        private Stream Opened(Stream stream)
        {
            if (string.IsNullOrEmpty(Password)) { return stream; }
            var doc = new Atalasoft.PdfDoc.PdfDocument(stream, Password);
            try { return doc.Pages[0].Stream; } // the document decrypted
            finally { doc.Close(); }
        }
    }

    /// <summary>Sets up the imaging toolkit's licence. The stand-in toolkit needs none: nothing is set.</summary>
    public static class AtalasoftLicensing
    {
        public static void Ensure() { }
    }

    /// <summary>
    /// Writes the translated copy of a document: its pages as they are (an image file's pages become PDF pages), each line
    /// the LLM read covered in white and its translation written into the line's box in the font given, fitted to the box
    /// (right-aligned when the source reads right to left). The geometry JSON, with boxes from the page's top left corner
    /// in the units of the page's width and height (PDF points when those are left out):
    ///   {"pages":[{"page":1,"width":2550,"height":3300,"lines":[{"x":300,"y":400,"width":900,"height":50,"text":"..."}]}]}
    /// Returns false with the reason in problem when nothing could be written; on success problem is null, or a warning.
    /// </summary>
    public static class TranslatedPdfWriter
    {
        public class GeometryLine
        {
            public double X { get; set; }
            public double Y { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public string Text { get; set; }
        }

        public class GeometryPage
        {
            public int Page { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
            public List<GeometryLine> Lines { get; set; } = new List<GeometryLine>();
        }

        public class Geometry
        {
            public List<GeometryPage> Pages { get; set; } = new List<GeometryPage>();
        }

        public static bool Write(string sourceFile, string destFile, string geometryJson, string fontName, Action<string> log, bool rightToLeft, out string problem)
        {
            problem = null;
            var temp = destFile + ".tmp.pdf";
            try
            {
                if (!File.Exists(sourceFile)) { problem = "The document to translate was not found: " + sourceFile; return false; }
                var geometry = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Geometry>(geometryJson ?? string.Empty);
                if (geometry == null || geometry.Pages == null || geometry.Pages.Count == 0) { problem = "The translation holds no pages."; return false; }
                if (FileTypes.IsPDF(sourceFile)) { File.Copy(sourceFile, temp, true); }
                else if (!new FileClient().ConvertTiffFile(sourceFile, temp)) { problem = "The document could not be made a PDF: " + sourceFile; return false; }

                // The imaging toolkit's PDF library sets PDFsharp up with the system's fonts.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Atalasoft.PdfDoc.PdfDocument).TypeHandle);
                var untranslated = 0;
                using (var doc = PdfReader.Open(new MemoryStream(File.ReadAllBytes(temp)), PdfDocumentOpenMode.Modify))
                {
                    foreach (var page in geometry.Pages)
                    {
                        if (page.Page < 1 || page.Page > doc.PageCount) { problem = "The translation names page " + page.Page + ", but the document has " + doc.PageCount + " pages."; return false; }
                        var pdfPage = doc.Pages[page.Page - 1];
                        double sx = page.Width > 0 ? pdfPage.Width.Point / page.Width : 1, sy = page.Height > 0 ? pdfPage.Height.Point / page.Height : 1;
                        using (var gfx = XGraphics.FromPdfPage(pdfPage, XGraphicsPdfPageOptions.Append))
                        {
                            foreach (var line in page.Lines ?? new List<GeometryLine>())
                            {
                                if (string.IsNullOrWhiteSpace(line.Text) || line.Width <= 0 || line.Height <= 0) { untranslated++; continue; }
                                var box = new XRect(line.X * sx, line.Y * sy, line.Width * sx, line.Height * sy);
                                gfx.DrawRectangle(XBrushes.White, box);
                                var size = box.Height * 0.8;
                                var width = gfx.MeasureString(line.Text, new XFont(fontName, size)).Width;
                                if (width > box.Width) { size *= box.Width / width; }
                                gfx.DrawString(line.Text, new XFont(fontName, size), XBrushes.Black, box, rightToLeft ? XStringFormats.CenterRight : XStringFormats.CenterLeft);
                            }
                        }
                        if (log != null) { log("Translated page " + page.Page + ": " + (page.Lines == null ? 0 : page.Lines.Count) + " lines"); }
                    }
                    doc.Save(temp);
                }
                Files.Move(temp, destFile, true, false, false);
                if (untranslated > 0) { problem = untranslated + " line(s) had no translation and were left as they were."; }
                return true;
            }
            catch (Exception ex)
            {
                problem = "The translated document could not be written: " + Strings.ExMessage(ex, " - ");
                return false;
            }
            finally
            {
                if (File.Exists(temp)) { try { File.Delete(temp); } catch (Exception) { } }
            }
        }
    }
}

// Stands in for the rest of the product's image-file library (Simple.ImageEdit), not in the repo:
// the PDF decoder with a password, the imaging licence set-up, PDF/A, translated PDFs, image
// properties, OCR annotations carried over and PDF redaction. Their jobs belong to later issues.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;

namespace Simple.ImageEdit
{
    /// <summary>
    /// Decodes PDF pages through the imaging toolkit's PDF decoder. Opening protected files with
    /// Password belongs to a later issue.
    /// </summary>
    public class AdvancedPdfDecoder : Atalasoft.Imaging.Codec.Pdf.PdfDecoder
    {
        public string Password { get; set; } = string.Empty;
    }

    /// <summary>Sets up the imaging toolkit's licence. The stand-in toolkit needs none: nothing is set.</summary>
    public static class AtalasoftLicensing
    {
        public static void Ensure() { }
    }

    public static class PdfAConverter
    {
        public static void Convert(string sourceFile, string destFile) { throw new NotImplementedException("PDF/A export: a later issue."); }
    }

    public static class TranslatedPdfWriter
    {
        public static bool Write(string sourceFile, string destFile, string geometryJson, string fontName, Action<string> log, bool rightToLeft, out string problem)
        {
            throw new NotImplementedException("Translated PDFs: a later issue.");
        }
    }

    public static class ExifProperties
    {
        public static string ApplyIndexFields(string filePath, string[] fieldNames, string[] fieldValues, string keywordsFallback)
        {
            throw new NotImplementedException("Image properties: a later issue.");
        }
    }

    public static class OcrAnnotations
    {
        public static bool HasAnnotations(string fileName) { throw new NotImplementedException("OCR annotations: a later issue."); }
        public static void CarryOver(string sourceFile, string destFile) { throw new NotImplementedException("OCR annotations: a later issue."); }
    }

    public static class PdfRedactor
    {
        /// <summary>A page region to black out, in PDF points.</summary>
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

        public static List<Area> FindMatches(string fileName, List<Regex> patterns) { throw new NotImplementedException("Redaction: a later issue."); }

        public static int Apply(string fileName, List<Area> areas) { throw new NotImplementedException("Redaction: a later issue."); }
    }
}

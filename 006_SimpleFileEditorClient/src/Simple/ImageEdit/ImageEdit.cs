// Stands in for the rest of the product's image-file library (Simple.ImageEdit), not in the repo:
// the PDF decoder with a password, the imaging licence set-up, translated PDFs. Their jobs belong to
// later issues (OcrAnnotations, PdfRedactor, PdfAConverter and ExifProperties have files of their own).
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

    public static class TranslatedPdfWriter
    {
        public static bool Write(string sourceFile, string destFile, string geometryJson, string fontName, Action<string> log, bool rightToLeft, out string problem)
        {
            throw new NotImplementedException("Translated PDFs: a later issue.");
        }
    }
}

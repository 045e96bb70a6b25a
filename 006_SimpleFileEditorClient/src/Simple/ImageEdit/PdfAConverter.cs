// Part of the product's image-file library (Simple.ImageEdit): a PDF copied page by page into a
// PDF/A document, handing on to PDFsharp (its PDF/A marking, output intent and metadata).
using System;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Simple.ImageEdit
{
    public static class PdfAConverter
    {
        public static void Convert(string sourceFile, string destFile)
        {
            using (var source = PdfReader.Open(sourceFile, PdfDocumentOpenMode.Import))
            using (var target = new PdfDocument())
            {
                target.Info.Title = source.Info.Title;
                foreach (var page in source.Pages) { target.AddPage(page); }
                // Marked once the pages are in: PDFsharp's PDF/A tagging can't take imported pages.
                target.SetPdfA();
                target.Save(destFile);
            }
        }
    }
}

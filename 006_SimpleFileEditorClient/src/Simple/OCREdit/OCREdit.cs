// Stands in for the product's OCR library (Simple.OCREdit), not in the repo: template matching
// (OCRMatch), the pixel and page helpers (SimpleOCR) and the OCR editor. Their jobs (OCR
// templates, dictionaries, tables and dates; blank pages; auto-rotation) belong to a later issue.
using System;
using System.Drawing;
using Atalasoft.Imaging;
using Simple.FileFunctions;

namespace Simple.OCREdit
{
    public static class OCRMatch
    {
        public static string LastMatchedTemplate { get; set; }

        public static string SearchTemplate(string text, string template, bool stripCharsBeforeVars = false, bool stripCharsAfterVars = false, bool useRegex = false, string separator = "", bool exactMatch = false)
        {
            throw new NotImplementedException("OCR template matching: a later issue.");
        }

        public static string NormalDate(string value) { throw new NotImplementedException("Date templates: a later issue."); }

        public static string ReplaceDefaultTemplates(string template) { throw new NotImplementedException("OCR templates: a later issue."); }

        public static bool IsKeyValueTemplate(string template) { throw new NotImplementedException("OCR templates: a later issue."); }

        public static string GetTextRegion(string text, int x, int y, int w, int h) { throw new NotImplementedException("OCR text regions: a later issue."); }

        public static string TemplateToRegex(string template, string separator) { throw new NotImplementedException("OCR templates: a later issue."); }
    }

    public class SimpleOCR : FileBase
    {
        public static bool AutoRotatePage(string imageFile, int page, bool eraseBlackBorders) { throw new NotImplementedException("Auto-rotation: a later issue."); }

        public int CountPixels(AtalaImage image, Rectangle region, string regionFile) { throw new NotImplementedException("Pixel counts: a later issue."); }

        public int FindYCoordinate(string file, int page, int start, int threshold, int margin) { throw new NotImplementedException("Box lines: a later issue."); }

        public bool IsBlankPage(AtalaImage image, decimal percent) { throw new NotImplementedException("Blank pages: a later issue."); }
    }

    public class OCREditor : FileBase
    {
    }
}

// The product's OCR library (Simple.OCREdit), not in the repo: template matching (OCRMatch), written
// from what FileClient and ImageViewer call; the pixel and page helpers (SimpleOCR: blank pages, pixel
// counts, box lines, pages turned upright by the OCR engine) and the OCR editor.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Atalasoft.Imaging;
using Simple.FileFunctions;

namespace Simple.OCREdit
{
    /// <summary>
    /// Matches OCR text against a field's template. A template holds alternatives split by the
    /// field's separator ("|" when none is given), tried in order; the first that is found wins.
    /// In an alternative "#" is a digit, "@" a letter, "?" a letter or digit, "*" any run of
    /// characters, a space any run of white space, %TOKEN% a default template (%DATE%, %NUMBER%,
    /// %AMOUNT%, %EMAIL%, %WORD%) and every other character itself, in any case. The fixed
    /// characters before the first and after the last variable part are dropped from the result on
    /// request. "%KV%name" (or "%AWS%name") answers the value of "name~value" in the key-value pairs
    /// OCR writes beside a page's text.
    /// </summary>
    public static class OCRMatch
    {
        private const string Month = @"(?:jan(?:uary)?|feb(?:ruary)?|mar(?:ch)?|apr(?:il)?|may|june?|july?|aug(?:ust)?|sep(?:t(?:ember)?)?|oct(?:ober)?|nov(?:ember)?|dec(?:ember)?)";

        /// <summary>The default templates and their regular expressions.</summary>
        private static readonly Dictionary<string, string> DefaultTemplates = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "%DATE%", @"(?<![\w])(?:\d{4}[-/.]\d{1,2}[-/.]\d{1,2}|\d{1,2}[-/.]\d{1,2}[-/.](?:\d{4}|\d{2})|\d{1,2}[- ]?" + Month + @"\.?[- ,]*(?:\d{4}|\d{2})|" + Month + @"\.? \d{1,2}(?:st|nd|rd|th)?,? \d{4})(?![\w])" },
            { "%NUMBER%", @"\d+" },
            { "%AMOUNT%", @"[-$\u20ac\u00a3]? ?\d{1,3}(?:[,.]?\d{3})*[.,]\d{2}(?!\d)" },
            { "%EMAIL%", @"[\w.+-]+@[\w-]+(?:\.[\w-]+)+" },
            { "%WORD%", @"\w+" },
        };

        private static readonly Regex TokenPattern = new Regex("%[A-Z0-9_]+%", RegexOptions.IgnoreCase);

        /// <summary>The alternative of the template that gave the last match.</summary>
        public static string LastMatchedTemplate { get; set; }

        public static string SearchTemplate(string text, string template, bool stripCharsBeforeVars = false, bool stripCharsAfterVars = false, bool useRegex = false, string separator = "", bool exactMatch = false)
        {
            LastMatchedTemplate = string.Empty;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(template)) { return string.Empty; }
            foreach (var alternative in Alternatives(template, separator))
            {
                var found = IsKeyValueTemplate(alternative) ? KeyValue(text, alternative) : Search(text, alternative, stripCharsBeforeVars, stripCharsAfterVars, useRegex, exactMatch);
                if (!string.IsNullOrEmpty(found))
                {
                    LastMatchedTemplate = alternative;
                    return found;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns OCR spellings of a date into one DateTime can read: single spaces, no ordinal
        /// suffixes ("1st"), no spaces around the separators and "/" between dotted day, month and
        /// year ("12 . 03 . 2024" gives "12/03/2024").
        /// </summary>
        public static string NormalDate(string value)
        {
            if (string.IsNullOrEmpty(value)) { return string.Empty; }
            var v = Regex.Replace(value.Trim(), @"\s+", " ");
            v = Regex.Replace(v, @"(\d)(?:st|nd|rd|th)\b", "$1", RegexOptions.IgnoreCase);
            v = Regex.Replace(v, @"(?<=\d) ?([./-]) ?(?=\d)", "$1");
            return Regex.Replace(v, @"^(\d{1,2})\.(\d{1,2})\.(\d{2}|\d{4})$", "$1/$2/$3");
        }

        /// <summary>The template with every default %TOKEN% replaced by its regular expression.</summary>
        public static string ReplaceDefaultTemplates(string template)
        {
            if (string.IsNullOrEmpty(template)) { return string.Empty; }
            return TokenPattern.Replace(template, m => DefaultTemplates.TryGetValue(m.Value, out var rx) ? rx : m.Value);
        }

        /// <summary>A key-value template reads a value by its name from the page's key-value pairs.</summary>
        public static bool IsKeyValueTemplate(string template)
        {
            if (string.IsNullOrEmpty(template)) { return false; }
            return template.StartsWith("%KV%", StringComparison.OrdinalIgnoreCase) || template.StartsWith("%AWS%", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The text in a region of the page text read as a grid of characters: lines y to y+h-1,
        /// columns x to x+w-1, each line trimmed, the lines joined by new lines.
        /// </summary>
        public static string GetTextRegion(string text, int x, int y, int w, int h)
        {
            if (string.IsNullOrEmpty(text) || w <= 0 || h <= 0) { return string.Empty; }
            var lines = text.Replace("\r\n", "\n").Split('\n');
            var region = new List<string>();
            for (var row = Math.Max(0, y); row < Math.Min(lines.Length, y + h); row++)
            {
                var line = lines[row];
                if (x >= line.Length) { region.Add(string.Empty); continue; }
                region.Add(line.Substring(Math.Max(0, x), Math.Min(line.Length, x + w) - Math.Max(0, x)).Trim());
            }
            return string.Join(Environment.NewLine, region).Trim();
        }

        /// <summary>The template's alternatives as one regular expression.</summary>
        public static string TemplateToRegex(string template, string separator)
        {
            var parts = Alternatives(template, separator).Select(a => "(?:" + AlternativeToRegex(a, out _) + ")");
            return string.Join("|", parts);
        }

        private static IEnumerable<string> Alternatives(string template, string separator)
        {
            if (string.IsNullOrEmpty(separator)) { separator = "|"; }
            return template.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Search(string text, string alternative, bool stripBefore, bool stripAfter, bool useRegex, bool exactMatch)
        {
            var hasVars = false;
            var pattern = useRegex ? ReplaceDefaultTemplates(alternative) : AlternativeToRegex(alternative, out hasVars);
            if (exactMatch) { pattern = @"\A(?:" + pattern + @")\z"; text = text.Trim(); }
            Match m;
            try { m = Regex.Match(text.Replace('\u2212', '-'), pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline); }
            catch (ArgumentException) { return string.Empty; }
            if (!m.Success || m.Length == 0) { return string.Empty; }
            var value = m.Value;
            // An alternative without variable parts is all fixed text: nothing is stripped from it.
            if (hasVars)
            {
                if (stripBefore) { value = m.Groups["pre"].Success ? value.Substring(m.Groups["pre"].Length) : value; }
                if (stripAfter && m.Groups["post"].Success) { value = value.Substring(0, value.Length - m.Groups["post"].Length); }
            }
            return value.Trim();
        }

        /// <summary>
        /// One alternative as a regular expression, its fixed characters before the first and after
        /// the last variable part captured as "pre" and "post".
        /// </summary>
        private static string AlternativeToRegex(string alternative, out bool hasVars)
        {
            var pieces = new List<KeyValuePair<string, bool>>(); // regex, is variable
            for (var i = 0; i < alternative.Length; i++)
            {
                var c = alternative[i];
                var token = c == '%' ? TokenPattern.Match(alternative, i) : Match.Empty;
                if (token.Success && token.Index == i && DefaultTemplates.TryGetValue(token.Value, out var rx))
                {
                    pieces.Add(new KeyValuePair<string, bool>("(?:" + rx + ")", true));
                    i += token.Length - 1;
                    continue;
                }
                switch (c)
                {
                    case '#': pieces.Add(new KeyValuePair<string, bool>(@"\d", true)); break;
                    case '@': pieces.Add(new KeyValuePair<string, bool>("[a-z]", true)); break;
                    case '?': pieces.Add(new KeyValuePair<string, bool>("[a-z0-9]", true)); break;
                    case '*': pieces.Add(new KeyValuePair<string, bool>(".*?", true)); break;
                    case ' ': pieces.Add(new KeyValuePair<string, bool>(@"\s+", false)); break;
                    default: pieces.Add(new KeyValuePair<string, bool>(Regex.Escape(c.ToString()), false)); break;
                }
            }
            var first = pieces.FindIndex(p => p.Value);
            var last = pieces.FindLastIndex(p => p.Value);
            hasVars = first >= 0;
            if (!hasVars) { return string.Concat(pieces.Select(p => p.Key)); }
            // A trailing "*" would match nothing: it takes the rest of the line.
            var body = string.Concat(pieces.Skip(first).Take(last - first + 1).Select(p => p.Key));
            if (body.EndsWith(".*?")) { body = body.Substring(0, body.Length - 3) + ".*"; }
            return "(?<pre>" + string.Concat(pieces.Take(first).Select(p => p.Key)) + ")" + body + "(?<post>" + string.Concat(pieces.Skip(last + 1).Select(p => p.Key)) + ")";
        }

        private static string KeyValue(string text, string alternative)
        {
            var name = alternative.Substring(alternative.IndexOf('%', 1) + 1).Trim();
            if (name.Length == 0) { return string.Empty; }
            var m = Regex.Match(text, @"^[ \t]*" + Regex.Escape(name).Replace(@"\ ", @"\s+") + @"[ \t]*~(.*)$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value.Trim() : string.Empty;
        }
    }

    /// <summary>
    /// Pixel work on pages: a pixel is dark when it is darker than middle gray. Pages of a file are
    /// counted from 0, as the image is read.
    /// </summary>
    public class SimpleOCR : FileBase
    {
        /// <summary>
        /// Turns the page of the image file upright (Upright) and, with eraseBlackBorders, removes the black
        /// border a scanner leaves; the file is written again. True when the page was turned.
        /// </summary>
        public static bool AutoRotatePage(string imageFile, int page, bool eraseBlackBorders)
        {
            var fc = new ImageEdit.FileClient();
            fc.Page(imageFile, page + 1); // a page the file doesn't have ends here
            var turned = false;
            fc.ChangePages(imageFile, (index, image) =>
            {
                if (index != page) { return image; }
                var upright = Upright(image);
                turned = !ReferenceEquals(upright, image);
                return eraseBlackBorders ? WithoutBorders(upright) : upright;
            });
            return turned;
        }

        /// <summary>
        /// The page turned upright by the OCR engine's auto-rotation: the page the engine prepares is taken from
        /// its ImageTransformation event, and recognition runs on a small white image instead. The page itself
        /// when it stands upright; otherwise it is disposed.
        /// </summary>
        public static AtalaImage Upright(AtalaImage page)
        {
            AtalaImage upright = null;
            using (var engine = new Atalasoft.Ocr.Abbyy.AbbyyEngine())
            {
                engine.PreprocessingOptions.AutoRotate = true;
                engine.ImageTransformation += (s, e) =>
                {
                    upright = ReferenceEquals(e.ImageIn, page) ? page : (AtalaImage)e.ImageIn.Clone();
                    e.ImageOut = new AtalaImage(10, 10, PixelFormat.Pixel1bppIndexed, Color.White);
                };
                try { engine.Recognize(page); }
                catch (Exception) when (upright != null) { }
            }
            if (!ReferenceEquals(upright, page)) { page.Dispose(); }
            return upright;
        }

        /// <summary>The page with the black border a scanner leaves removed (the toolkit's border removal).</summary>
        private static AtalaImage WithoutBorders(AtalaImage image)
        {
            using (image) { return new Atalasoft.Imaging.ImageProcessing.Document.BorderRemovalCommand().Apply(image).Image; }
        }

        /// <summary>
        /// The dark pixels in the region of the image (cut to the image), or in the whole image when the region is
        /// empty. With a regionFile the region is written there too, in gray, as the file's type.
        /// </summary>
        public int CountPixels(AtalaImage image, Rectangle region, string regionFile)
        {
            var area = region.Width <= 0 || region.Height <= 0 ? new Rectangle(0, 0, image.Width, image.Height) : Rectangle.Intersect(region, new Rectangle(0, 0, image.Width, image.Height));
            if (area.Width <= 0 || area.Height <= 0) { throw new ArgumentException("The region is outside the page"); }
            using (var gray = image.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale))
            using (var part = new AtalaImage(area.Width, area.Height, PixelFormat.Pixel8bppGrayscale))
            using (var from = gray.PixelMemory.AcquirePixelAccessor())
            using (var to = part.PixelMemory.AcquirePixelAccessor())
            {
                var count = 0;
                for (int y = 0; y < area.Height; y++)
                {
                    var row = to.AcquireScanline(y);
                    Buffer.BlockCopy(from.AcquireScanline(area.Y + y), area.X, row, 0, area.Width);
                    count += row.Count(b => b < 128);
                    from.ReleaseScanline();
                    to.ReleaseScanline();
                }
                part.Resolution = image.Resolution;
                if (!string.IsNullOrEmpty(regionFile)) { part.Save(regionFile, new ImageEdit.FileClient().GetImageEncoder(regionFile), null); }
                return count;
            }
        }

        /// <summary>
        /// The first row from start down on the page (from 0; a PDF page drawn at the PDF resolution) with at least
        /// threshold dark pixels - the top line of a box -, moved by margin; -1 when no row has as many.
        /// </summary>
        public int FindYCoordinate(string file, int page, int start, int threshold, int margin)
        {
            var fc = new ImageEdit.FileClient { PDFXResolution = PDFXResolution };
            using (var image = fc.ReadImage(file, fc.Page(file, page + 1).Frame))
            using (var gray = image.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale))
            using (var pixels = gray.PixelMemory.AcquirePixelAccessor())
            {
                for (int y = Math.Max(0, start); y < gray.Height; y++)
                {
                    var dark = pixels.AcquireScanline(y).Count(b => b < 128);
                    pixels.ReleaseScanline();
                    if (dark >= threshold) { return y + margin; }
                }
                return -1;
            }
        }

        /// <summary>Whether the page is blank: its dark pixels are fewer than percent of all its pixels.</summary>
        public bool IsBlankPage(AtalaImage image, decimal percent)
        {
            return CountPixels(image, Rectangle.Empty, string.Empty) * 100m < percent * image.Width * image.Height;
        }
    }

    public class OCREditor : FileBase
    {
    }
}

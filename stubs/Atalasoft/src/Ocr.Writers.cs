// Stands in for the OCR engine's document translators other than PDF, hOCR and ALTO: the recognised text of each
// page in the plainest file of each type. Debian's pandoc writes docx, odt, epub, rtf, fb2 and pptx from HTML
// (one paragraph per text line, a rule between pages); MiniExcel writes xlsx (one row per text line); XPS (each
// line as glyphs at its place on the page, in DejaVu Sans) is written here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;
using MiniExcelLibs;
using MiniExcelLibs.OpenXml;

namespace Atalasoft.Ocr
{
    /// <summary>
    /// Writes tells whether Write accepts a MIME type; Write then flattens each page's regions into
    /// text lines and hands them to MiniExcel, to the XPS writer here, or to a pandoc run that goes
    /// through two work files in the given folder, named by the output format, so two writes
    /// sharing a folder at once would overwrite each other's files.
    /// </summary>
    internal static class OcrWriters
    {
        private const string Xlsx = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        private const string Xps = "application/vnd.ms-xpsdocument";
        private const string XpsFont = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private static readonly Dictionary<string, string> Pandoc = new Dictionary<string, string>
        {
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "docx" },
            { "text/richtext", "rtf" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "pptx" },
            { "application/epub+zip", "epub" },
            { "application/vnd.oasis.opendocument.text", "odt" },
            { "application/x-fictionbook+xml", "fb2" }
        };

        public static bool Writes(string mimeType)
        {
            return Pandoc.ContainsKey(mimeType) || mimeType == Xlsx || mimeType == Xps;
        }

        /// <summary>Writes the pages (recognised at the given resolutions) to output; folder is for work files.</summary>
        public static void Write(string mimeType, List<OcrPage> pages, List<float> dpis, Stream output, string folder)
        {
            if (mimeType == Xlsx)
            {
                var rows = new List<Dictionary<string, object>>();
                foreach (OcrPage page in pages)
                    foreach (OcrLine line in Lines(page)) rows.Add(new Dictionary<string, object> { { "A", line.Text } });
                output.SaveAs(rows, printHeader: false, configuration: new OpenXmlConfiguration { AutoFilter = false, FreezeRowCount = 0 });
            }
            else if (mimeType == Xps) WriteXps(pages, dpis, output);
            else
            {
                var doc = new StringBuilder("<html><head><meta charset=\"utf-8\"/></head><body>\n");
                for (int i = 0; i < pages.Count; i++)
                {
                    doc.Append(i > 0 ? "<hr/>\n" : "");
                    foreach (OcrLine line in Lines(pages[i]))
                        doc.Append("<p>").Append(SecurityElement.Escape(line.Text)).Append("</p>\n");
                }
                doc.Append("</body></html>\n");
                byte[] bytes = RunPandoc(new UTF8Encoding(false).GetBytes(doc.ToString()), Pandoc[mimeType], folder);
                output.Write(bytes, 0, bytes.Length);
            }
        }

        private static IEnumerable<OcrLine> Lines(OcrPage page)
        {
            foreach (OcrTextRegion region in page.Regions)
                foreach (OcrLine line in region.Lines) yield return line;
        }

        private static byte[] RunPandoc(byte[] html, string format, string folder)
        {
            string input = Path.Combine(folder, "text.html"), result = Path.Combine(folder, "text." + format);
            File.WriteAllBytes(input, html);
            var psi = new ProcessStartInfo("pandoc", "-f html -t " + format + " -s -o \"" + result + "\" \"" + input + "\"")
            { UseShellExecute = false, RedirectStandardError = true, CreateNoWindow = true };
            using (Process p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("pandoc: " + err.Trim());
            }
            return File.ReadAllBytes(result);
        }

        /// <summary>An XPS package: one fixed page per page, each text line a Glyphs element where the line stands.</summary>
        private static void WriteXps(List<OcrPage> pages, List<float> dpis, Stream output)
        {
            const string ns = "http://schemas.microsoft.com/xps/2005/06";
            using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                Part(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
                    + "<Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/>"
                    + "<Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/>"
                    + "<Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/>"
                    + "<Default Extension=\"ttf\" ContentType=\"application/vnd.ms-opentype\"/></Types>");
                Part(zip, "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocumentSequence.fdseq\"/></Relationships>");
                Part(zip, "FixedDocumentSequence.fdseq", "<FixedDocumentSequence xmlns=\"" + ns + "\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\"/></FixedDocumentSequence>");
                byte[] font = File.ReadAllBytes(XpsFont);
                using (Stream part = zip.CreateEntry("Resources/font.ttf").Open()) part.Write(font, 0, font.Length);
                var doc = new StringBuilder("<FixedDocument xmlns=\"" + ns + "\">");
                for (int i = 0; i < pages.Count; i++)
                {
                    double scale = 96.0 / (dpis[i] > 0 ? dpis[i] : 96);
                    var page = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "<FixedPage xmlns=\"{0}\" xml:lang=\"und\" Width=\"{1:0.##}\" Height=\"{2:0.##}\">", ns, pages[i].Width * scale, pages[i].Height * scale));
                    foreach (OcrLine line in Lines(pages[i]))
                    {
                        if (line.Words.Count == 0) continue;
                        Rectangle r = line.Words[0].Bounds;
                        foreach (OcrWord w in line.Words) r = Rectangle.Union(r, w.Bounds);
                        string text = line.Text.StartsWith("{") ? "{}" + line.Text : line.Text;
                        page.AppendFormat(CultureInfo.InvariantCulture, "<Glyphs Fill=\"#FF000000\" FontUri=\"/Resources/font.ttf\" FontRenderingEmSize=\"{0:0.##}\" OriginX=\"{1:0.##}\" OriginY=\"{2:0.##}\" UnicodeString=\"{3}\"/>",
                            Math.Max(1, r.Height * scale), r.X * scale, r.Bottom * scale, SecurityElement.Escape(text));
                    }
                    Part(zip, "Documents/1/Pages/" + (i + 1) + ".fpage", page.Append("</FixedPage>").ToString());
                    Part(zip, "Documents/1/Pages/_rels/" + (i + 1) + ".fpage.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                        + "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/required-resource\" Target=\"/Resources/font.ttf\"/></Relationships>");
                    doc.Append("<PageContent Source=\"Pages/" + (i + 1) + ".fpage\"/>");
                }
                Part(zip, "Documents/1/FixedDocument.fdoc", doc.Append("</FixedDocument>").ToString());
            }
        }

        private static void Part(ZipArchive zip, string name, string xml)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) writer.Write(xml);
        }
    }
}

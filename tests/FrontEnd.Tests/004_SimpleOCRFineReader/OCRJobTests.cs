/*
 * Tests the OCR worker of 004 on pages that the tests draw through Pages. Most tests build an
 * OCREditor with Editor, which turns a flag string into settings, then run OCRImage or
 * AutoRotateFile. The output is read back with outside tools (pdftotext, pdfinfo, pandoc, unzip)
 * or parsed as XML or with Atalasoft. Two tests call the worker's entry point instead, to check
 * the refusal without a licence and the language list. Every editor that is made is kept in a
 * list, and Dispose frees the editors and then the drawn pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec.Pdf;
using Simple.FileFunctions;
using Simple.OCR.FineReader;
using Xunit;

namespace FrontEnd.Tests.OCRFineReader
{
    /// <summary>
    /// The jobs of 004's OCR worker on pages the tests draw. The licence check of Program.Main stays in force, so the
    /// jobs are run as Main runs them after the check: an OCREditor with the options Main sets from the flags.
    /// </summary>
    public class OCRJobTests : IDisposable
    {
        private readonly Pages pages = new Pages();
        private readonly List<OCREditor> editors = new List<OCREditor>();

        private static readonly string[] Letter =
        {
            "Dear Customer,", "Your parcel was shipped today", "from our warehouse in Denver.", "It will arrive within three days.",
            "Please keep this letter for", "your records and contact us", "if anything is missing.", "Kind regards, the shipping team"
        };

        /// <summary>The editor as Program.Main prepares it for a job with these flags.</summary>
        private OCREditor Editor(string flags)
        {
            var editor = new OCREditor(OCREngines.FineReader);
            editors.Add(editor);
            // Main sets a PDF resolution of 400 by 400 before any job, so the editor is prepared
            // the same way.
            editor.SetPDFResolution(400, 400);
            editor.AutoRotate = flags.Contains("r");
            editor.PDFA = flags.Contains("p");
            editor.EnableMRC = flags.Contains("c");
            editor.Binarize = flags.Contains("b");
            editor.FastOCR = flags.Contains("f");
            // Each flag is a substring test: "-mzza" turns on zone mode, "-m" does not, and any
            // "o" turns it off.
            editor.ZoneMode = !flags.Contains("o") && flags.Contains("zz") && flags.Contains("a");
            return editor;
        }

        private static string Run(string program, string args)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to its end before WaitForExit, so a child that fills the
                // pipe cannot block while waiting to be read.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>Program.Main of OCRFineReader.exe.</summary>
        private static void Main(params string[] args)
        {
            // The argument array is wrapped as the single string[] parameter of the entry point.
            typeof(OCREditor).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        private string PdfOf(string name, params string[] images)
        {
            string pdf = pages.PathOf(name);
            using (var fs = File.Create(pdf))
            using (var source = new FileSystemImageSource(images, true))
                new PdfEncoder().Save(fs, source, null);
            return pdf;
        }

        [Fact]
        public void SearchablePdfHoldsTheTextOfThePage()
        {
            string page = pages.Text("letter.png", Letter);
            string output = pages.PathOf("letter.pdf");

            Editor("-m").OCRImage(page, output, "English");

            // A PDF file begins with "%PDF".
            Assert.StartsWith("%PDF", File.ReadAllText(output).Substring(0, 4));
            string text = Run("pdftotext", "\"" + output + "\" -");
            Assert.Contains("warehouse", text);
            Assert.Contains("Denver", text);
        }

        [Fact]
        public void PdfAOutputIsIdentifiedAsPdfAWithAnOutputIntent()
        {
            string page = pages.Text("letter.png", Letter);
            string output = pages.PathOf("letter.pdf");

            Editor("-mp").OCRImage(page, output, "English");

            Assert.Contains("<pdfaid:part>", Run("pdfinfo", "-meta \"" + output + "\""));
            Assert.Contains("/OutputIntents", File.ReadAllText(output));
            Assert.Contains("warehouse", Run("pdftotext", "\"" + output + "\" -"));
        }

        [Fact]
        public void OfficeFormatsHoldTheTextOfThePage()
        {
            string page = pages.Text("letter.png", Letter);
            foreach (string type in new[] { "docx", "xlsx", "xps" })
            {
                string output = pages.PathOf("letter." + type);

                Editor("-m").OCRImage(page, output, "English");

                // docx is read as plain text through pandoc; xlsx and xps are zip packages, so
                // unzip -p prints their parts and the word is searched in the raw XML.
                Assert.Contains("warehouse", type == "docx" ? Run("pandoc", "-f docx -t plain \"" + output + "\"") : Run("unzip", "-p \"" + output + "\""));
            }
        }

        [Fact]
        public void TextFileHoldsEachPageSeparatedByAPageBreak()
        {
            string first = pages.Text("p1.png", new[] { "First page about apples", "and green orchards." });
            string second = pages.Text("p2.png", new[] { "Second page about rivers", "and quiet valleys." });
            string pdf = PdfOf("two.pdf", first, second);
            // SetType gives the output a .txt extension, which selects the text format.
            string output = FileTypes.SetType(pages.PathOf("two.out"), "txt");

            Editor("-ms").OCRImage(pdf, output, "English");

            // The text file is UTF-16; two pages give two form feeds and so three parts.
            string[] parts = File.ReadAllText(output, Encoding.Unicode).Split('\f');
            Assert.Equal(3, parts.Length);
            Assert.Contains("apples", parts[0]);
            Assert.Contains("rivers", parts[1]);
            // The page breaks must separate the pages, so the second page's text may not appear in
            // the first part.
            Assert.DoesNotContain("rivers", parts[0]);
        }

        [Fact]
        public void PageSourceWithSelectedPagesHandsOutOnlyThose()
        {
            string tif = pages.PathOf("three.tif"), selected = pages.PathOf("selected.tif");
            using (var fs = File.Create(tif))
                new Atalasoft.Imaging.Codec.TiffEncoder().Save(fs, new FileSystemImageSource(new[] { pages.Text("a.png", new[] { "one" }), pages.Text("b.png", new[] { "two" }), pages.Text("c.png", new[] { "three" }) }, true), null);

            using (var fs = File.Create(selected))
            using (var source = new ProcessImageSource(tif, null, new[] { 1 }))
                new Atalasoft.Imaging.Codec.TiffEncoder().Save(fs, source, null);

            using (var fs = File.OpenRead(selected))
                Assert.Equal(1, Atalasoft.Imaging.Codec.RegisteredDecoders.GetImageInfo(fs).FrameCount);
        }

        [Fact]
        public void HocrAndAltoHoldBothPagesInOneDocumentEachUnderItsNumber()
        {
            string tif = pages.PathOf("two.tif");
            // ImageMagick's convert joins the two drawn pages into one two-page TIFF.
            Run("convert", "\"" + pages.Text("p1.png", new[] { "First page about apples" }) + "\" \"" + pages.Text("p2.png", new[] { "Second page about rivers" }) + "\" \"" + tif + "\"");
            foreach (string type in new[] { "html", "alto" })
            {
                string output = pages.PathOf("two." + type);

                Editor("-m").OCRImage(tif, output, "English");

                var doc = new XmlDocument();
                // The DTD is ignored, so the doctype of the hOCR output is not fetched or
                // processed.
                using (var reader = XmlReader.Create(output, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore })) doc.Load(reader);
                var words = new Dictionary<string, string>();
                // hOCR pages are matched by their ocr_page class and ALTO pages by the local name
                // Page, whatever the namespace.
                foreach (XmlElement page in doc.SelectNodes("//*[@class='ocr_page' or local-name()='Page']"))
                {
                    // hOCR: the page's id and its text; ALTO: the Page's ID and its words' CONTENT
                    string id = page.GetAttribute("id") + page.GetAttribute("ID");
                    words[id] = page.InnerText;
                    foreach (XmlNode word in page.SelectNodes(".//@CONTENT")) words[id] += " " + word.Value;
                }
                // Both formats must number the pages page_1 and page_2, each holding its own text.
                Assert.Equal(new[] { "page_1", "page_2" }, words.Keys);
                Assert.Contains("apples", words["page_1"]);
                Assert.Contains("rivers", words["page_2"]);
            }
        }

        [Fact]
        public void ZonesAreReadInOrderAndAutocorrected()
        {
            string form = pages.Form("form.png",
                Tuple.Create(new Point(100, 100), "12/05/2021"),
                Tuple.Create(new Point(100, 300), "$1,234.50"),
                Tuple.Create(new Point(100, 500), "ACME"));
            var editor = Editor("-mzza");
            // Each zone begins 20 px above and to the left of the point where its text was drawn.
            editor.Zones = new List<Zone>
            {
                new Zone(80, 80, 500, 110, 0, 0, (int)OCRDataTypes.DateNumbers, true),
                new Zone(80, 280, 500, 110, 1, 0, (int)OCRDataTypes.Currency, true),
                new Zone(80, 480, 500, 110, 1, 0, (int)OCRDataTypes.Uppercase, false)
            };
            string output = pages.PathOf("form.txt");

            editor.OCRImage(form, output, "English");

            var values = new List<string>();
            foreach (string line in File.ReadAllLines(output, Encoding.Unicode))
                if (line.Trim().Length > 0 && line != "\f") values.Add(line.Trim());
            // The corrections: the date "12/05/2021" comes back as "12-05-2021" and "$1,234.50"
            // loses its dollar sign.
            Assert.Equal(new[] { "12-05-2021", "1,234.50", "ACME" }, values);
        }

        [Fact]
        public void AutoRotateTurnsTheSidewaysPdfPageUpright()
        {
            string sideways = pages.Text("sideways.png", Letter, true);
            string input = PdfOf("sideways.pdf", sideways);
            string output = pages.PathOf("upright.pdf");

            Editor("-mrr").AutoRotateFile(input, output);

            var doc = new Atalasoft.PdfDoc.PdfDocument(output);
            // The page drawn sideways must come back with a 270-degree rotation.
            try { Assert.Equal(Atalasoft.PdfDoc.PdfPageRotation.Rotate270, doc.Pages[0].Rotation); }
            finally { doc.Close(); }
        }

        [Fact]
        public void DarkHalftonedPageIsReadFromACleanedCopy()
        {
            string page = pages.Text("dark.png", Letter, false, true);
            string output = pages.PathOf("dark.txt");
            string log = pages.PathOf("ocr.log");
            // The global log level and the trace listeners are saved here, because setting a log
            // file changes them for the whole process.
            DiagLevel level = Diag.Level;
            var listeners = new TraceListener[Trace.Listeners.Count];
            Trace.Listeners.CopyTo(listeners, 0);
            Diag.Level = DiagLevel.Verbose;
            var editor = Editor("-ms");
            try
            {
                editor.LogFile = log;
                editor.OCRImage(page, output, "English");
            }
            finally
            {
                // an empty log file takes every trace listener away: the others are put back
                editor.LogFile = "";
                // The saved listeners are added back, and the log level is restored below.
                Trace.Listeners.AddRange(listeners);
                Diag.Level = level;
            }

            // The verbose log shows that the dark page was recognized from a cleaned copy.
            Assert.Contains("recognizing a cleaned copy", File.ReadAllText(log));
            string text = File.ReadAllText(output, Encoding.Unicode);
            Assert.Contains("warehouse", text);
        }

        [Fact]
        public void WithoutTheLicenceKeyMainRefusesAndWritesTheDoneSignal()
        {
            string page = pages.Text("job.png", Letter);
            string output = pages.PathOf("job.pdf");
            // Console output is captured to read the refusal message that Main writes.
            TextWriter console = Console.Out;
            var captured = new StringWriter();
            Console.SetOut(captured);
            try { Main("OCRPipe", page, output, "-m"); }
            finally { Console.SetOut(console); }

            Assert.Contains("OCR is not licensed. Closing", captured.ToString());
            // Without a licence, only a .txt file appears next to the requested output, and the
            // PDF itself is not written.
            Assert.True(File.Exists(FileTypes.SetType(output, "txt")));
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void LanguagesWritesTheEngineLanguageList()
        {
            // The language list goes to a fixed file in a subfolder of the temp folder, which is
            // cleared before and after the test.
            string file = Path.Combine(Path.GetTempPath(), "Brightwater Labs", "FRLanguages.txt");
            if (File.Exists(file)) File.Delete(file);
            try
            {
                Main("Languages");
                Assert.Contains("English", File.ReadAllLines(file));
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        public void Dispose()
        {
            // The editors are disposed before the pages, since they may still hold the drawn
            // files.
            foreach (OCREditor e in editors) e.Dispose();
            pages.Dispose();
        }
    }
}

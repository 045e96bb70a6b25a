/*
 * Drives the activated FileClient through TIFF and PDF page operations, format conversion and
 * export, text and form-field reading, folder listing, batch moves, data-file splitting, printing
 * and image processing. The constructor writes the job with QR imprinting off, loads it and sets
 * the PDF resolution to 100 dpi. LoadJob can reload the same template with QR imprinting on. In
 * files made by Tiff, page i is 100 + 10i pixels wide, so pages are told apart by width; files
 * made by Pdf show the text Pi on page i. Widths, Texts and BlackPixels read the results back, and
 * ListSource feeds a list of pages to the TIFF encoder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Simple.FileEditor.Client;
using Xunit;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's TIFF/PDF file and page operations, folder batches, data files beside PDFs and image processing, as the
    /// host calls them on the activated FileClient (behind the licence check: an unregistered install). The files
    /// are made here: TIFF pages of different widths (100, 110, 120... pixels) and PDF pages whose text is P1, P2...
    /// </summary>
    public class FileOperationsTests : IDisposable
    {
        /// <summary>
        /// LoadJob fills {0} with string.Format, so the template must contain no other braces, or
        /// Format would read them as placeholders.
        /// </summary>
        private const string Job = @"<?xml version=""1.0"" encoding=""utf-8""?>
<SIMPLE_CONFIG><JALNONIX_JOB>
  <BATCH><STOP_FILE>STOPFILE.txt</STOP_FILE><SPLIT_DATA_FILE>true</SPLIT_DATA_FILE><DATA_SPLIT_PATH>/Batch/Invoice</DATA_SPLIT_PATH></BATCH>
  <ADVANCED><PDF_X>100</PDF_X><PDF_Y>100</PDF_Y></ADVANCED>
  <IMPRINT><IMPRINT_X>5</IMPRINT_X><IMPRINT_Y>5</IMPRINT_Y><IMPRINT_FONT_SIZE>12</IMPRINT_FONT_SIZE><IMPRINT_QR_CODE>{0}</IMPRINT_QR_CODE></IMPRINT>
</JALNONIX_JOB></SIMPLE_CONFIG>";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fileops-" + Guid.NewGuid().ToString("N"));
        private readonly FileClient _client = new FileClient();

        public FileOperationsTests()
        {
            Directory.CreateDirectory(_dir);
            Assert.True(_client.Activate(true));
            LoadJob(false);
            _client.SetPDFResolution(100, 100); // as the host does from the job
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        private void LoadJob(bool qrImprint)
        {
            // Rewrites job.xml and loads it again, so later calls see the new imprint setting.
            File.WriteAllText(F("job.xml"), string.Format(Job, qrImprint ? "true" : "false"));
            Assert.Equal(string.Empty, _client.LoadSettings(F("job.xml")));
        }

        private string F(string name) { return Path.Combine(_dir, name); }

        /// <summary>A bilevel TIFF of the given pages, page i (from 0) being 100 + 10 i pixels wide.</summary>
        private string Tiff(string name, int pages)
        {
            // Each page is 80 pixels high, bilevel, white and 100 dpi, and only the width changes
            // from page to page.
            var images = Enumerable.Range(0, pages).Select(i =>
            {
                var image = new AtalaImage(100 + 10 * i, 80, PixelFormat.Pixel1bppIndexed, Color.White);
                image.Resolution = new Dpi(100, 100, ResolutionUnit.DotsPerInch);
                return image;
            }).ToList();
            // ListSource gives the encoder the pages in order, so one multi-page TIFF is written.
            using (var fs = File.Create(F(name))) { new TiffEncoder().Save(fs, new ListSource(images), null); }
            return F(name);
        }

        /// <summary>A PDF whose page i (from 1) shows the text Pi, with a text form field named Invoice when asked.</summary>
        private string Pdf(string name, int pages, bool form = false)
        {
            // Slots 0 and 1 are filled at the end, once the page list and the form field are
            // known, so the catalog and page tree keep object numbers 1 and 2. The font is object
            // 3.
            var objects = new List<string> { null, null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var kids = new List<string>();
            for (int i = 1; i <= pages; i++)
            {
                var content = "BT /F1 24 Tf 72 700 Td (P" + i + ") Tj ET";
                // After the Add, objects.Count is this stream's object number, for example 4 for
                // page 1.
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
                var annots = form && i == 1 ? " /Annots [" + (objects.Count + 2) + " 0 R]" : "";
                // /Contents points at objects.Count, which is the stream added just before.
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count) + " 0 R" + annots + " >>");
                // The page's own object number is the new count, for example 5 for page 1.
                kids.Add(objects.Count + " 0 R");
            }
            var acro = "";
            if (form)
            {
                objects.Add("<< /Type /Annot /Subtype /Widget /FT /Tx /T (Invoice) /V (A-100) /Rect [100 600 300 620] >>");
                // The widget is the last object added, and it is the form's only field.
                acro = " /AcroForm << /Fields [" + objects.Count + " 0 R] >>";
            }
            objects[0] = "<< /Type /Catalog /Pages 2 0 R" + acro + " >>";
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + pages + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Offsets are taken before each append, and they are byte offsets because the text
                // is ASCII.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets) { pdf.Append(offset.ToString("D10")).Append(" 00000 n \n"); }
            // startxref points at the xref keyword, whose offset was recorded before the table was
            // written.
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(F(name), pdf.ToString(), Encoding.ASCII);
            return F(name);
        }

        /// <summary>
        /// Opens the file once, asks the registered decoders for its frame count, then decodes each
        /// frame from the same stream to read its width. This works for any format Atalasoft
        /// decodes, including PNG.
        /// </summary>
        private static int[] Widths(string tiff)
        {
            using (var fs = File.OpenRead(tiff))
            {
                var count = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                return Enumerable.Range(0, count).Select(i => { using (var page = new AtalaImage(fs, i, null)) { return page.Width; } }).ToArray();
            }
        }

        private string[] Texts(string pdf)
        {
            // Pages are numbered from 1 to GetPageCount. Each text is trimmed, so a page with no
            // text layer gives "".
            return Enumerable.Range(1, _client.GetPageCount(pdf)).Select(p => _client.GetPDFText(pdf, "", true, p).Trim()).ToArray();
        }

        [Fact]
        public void PageCountAndColourDepthOfTiffAndPdf()
        {
            Assert.Equal(3, _client.GetPageCount(Tiff("a.tif", 3)));
            // A bilevel TIFF reports a colour depth of 1.
            Assert.Equal(1, _client.GetColorDepth(F("a.tif")));
            Assert.Equal(2, _client.GetPageCount(Pdf("a.pdf", 2)));
            // The stream overload also takes the file name.
            using (var fs = File.OpenRead(F("a.pdf"))) { Assert.Equal(2, _client.GetPageCount(fs, F("a.pdf"))); }
            // A missing file gives 0 instead of throwing.
            Assert.Equal(0, _client.GetPageCount(F("missing.tif")));
        }

        [Fact]
        public void SplitNamesThePiecesOfASeries()
        {
            // The first piece keeps the given name. Later pieces get "_" and a four-digit number,
            // for example p_0002.tif.
            var pieces = _client.SplitFile(Tiff("a.tif", 3), F("out/p.tif"));
            Assert.Equal(new[] { F("out/p.tif"), F("out/p_0002.tif"), F("out/p_0003.tif") }, pieces);
            // The third piece holds the third page, which is 120 pixels wide.
            Assert.Equal(new[] { 120 }, Widths(pieces[2]));

            // NumberFirstFile numbers the first piece too; separator, number length and pages a piece as given.
            _client.NumberFirstFile = true;
            // Separator "-", two-digit numbers and 2 pages a piece: three pages give q-01 (P1, P2)
            // and q-02 (P3).
            pieces = _client.SplitFile(Pdf("a.pdf", 3), F("out/q.pdf"), "-", 2, 2);
            Assert.Equal(new[] { F("out/q-01.pdf"), F("out/q-02.pdf") }, pieces);
            Assert.Equal(new[] { "P1", "P2" }, Texts(pieces[0]));

            // PDF pages into TIFF files
            Assert.True(_client.SplitPDFToTiff(F("a.pdf"), F("t/r.tif")));
            // Every TIFF here carries a four-digit number, the first one included.
            Assert.Equal(new[] { "r_0001.tif", "r_0002.tif", "r_0003.tif" }, Directory.GetFiles(F("t")).Select(Path.GetFileName).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void SplitInTwoKeepsThePagesBeforeInTheSource()
        {
            // Splitting at page 3 leaves pages 1 and 2 (100 and 110) in a.tif and moves pages 3
            // and 4 to b.tif.
            Assert.True(_client.SplitFileInTwo(Tiff("a.tif", 4), F("b.tif"), 3));
            Assert.Equal(new[] { 100, 110 }, Widths(F("a.tif")));
            Assert.Equal(new[] { 120, 130 }, Widths(F("b.tif")));
            // Splitting at page 1 is refused.
            Assert.False(_client.SplitFileInTwo(F("a.tif"), F("c.tif"), 1));
        }

        [Fact]
        public void MergeTakesEveryPageInOrderAndRemovesTheSources()
        {
            var sources = new[] { Pdf("a.pdf", 2), Tiff("b.tif", 1), Pdf("c.pdf", 1) };
            // The sources are passed by ref. The TIFF page has no text, which gives the empty
            // third entry below.
            Assert.True(_client.MergeFile(ref sources, F("all.pdf")));
            var texts = Texts(F("all.pdf"));
            Assert.Equal(new[] { "P1", "P2", "", "P1" }, texts);
            // The merged sources are deleted.
            Assert.False(File.Exists(F("a.pdf")) || File.Exists(F("b.tif")));
        }

        [Fact]
        public void InsertReplaceAndDeletePages()
        {
            Tiff("dest.tif", 3);
            // A 300 x 50 page that is easy to tell apart by width.
            using (var wide = new AtalaImage(300, 50, PixelFormat.Pixel1bppIndexed, Color.White)) { wide.Save(F("x.tif"), new TiffEncoder(), null); }
            // Inserted at position 2, it becomes the second page and the old pages 2 and 3 move
            // down.
            Assert.True(_client.InsertPages(F("x.tif"), F("dest.tif"), 2));
            Assert.Equal(new[] { 100, 300, 110, 120 }, Widths(F("dest.tif")));
            Assert.True(_client.InsertPages(F("x.tif"), F("dest.tif"), 99)); // past the end: appended
            // After the append, page 1 is replaced, giving 300, 300, 110, 120, 300.
            Assert.True(_client.ReplacePage(F("x.tif"), F("dest.tif"), 1, true));
            Assert.Equal(new[] { 300, 300, 110, 120, 300 }, Widths(F("dest.tif")));
            // Deleting pages 1 and 5 leaves 300, 110, 120, and deleting page 1 then leaves 110,
            // 120.
            Assert.True(_client.DeletePages(F("dest.tif"), new[] { 1, 5 }));
            Assert.True(_client.DeletePage(F("dest.tif"), 1));
            Assert.Equal(new[] { 110, 120 }, Widths(F("dest.tif")));

            Assert.False(_client.DeletePages(F("dest.tif"), new[] { 3 })); // no page 3
            Assert.False(_client.DeletePages(F("dest.tif"), new[] { 1, 2 })); // one page must stay
            Assert.False(_client.InsertPages(F("x.tif"), F("single.png"), 1)); // a single-page type takes no inserts
            // The refused calls left the file unchanged.
            Assert.Equal(new[] { 110, 120 }, Widths(F("dest.tif")));
        }

        [Fact]
        public void ReplacePdfPageTakesTheChosenPage()
        {
            Pdf("dest.pdf", 3);
            Pdf("src.pdf", 2);
            // Page 2 of src replaces page 3 of dest.
            Assert.True(_client.ReplacePDFPage(F("src.pdf"), F("dest.pdf"), 2, 3));
            Assert.Equal(new[] { "P1", "P2", "P2" }, Texts(F("dest.pdf")));
            // src has no page 3, so the call returns false.
            Assert.False(_client.ReplacePDFPage(F("src.pdf"), F("dest.pdf"), 3, 1));
        }

        [Fact]
        public void SaveOnePageAsPdfTiffOrImage()
        {
            Pdf("a.pdf", 3);
            Assert.True(_client.SavePDFPage(F("a.pdf"), F("p2.pdf"), 2));
            Assert.Equal(new[] { "P2" }, Texts(F("p2.pdf")));
            // The last two numbers are the render resolution, so the page is rendered at 50 dpi.
            Assert.True(_client.SaveTiffPage(F("a.pdf"), F("p3.tif"), 3, 50, 50));
            using (var page = new AtalaImage(F("p3.tif"), 0, null)) { Assert.Equal(425, page.Width); } // 8.5 inch at 50 dpi
            // Page 3 of the TIFF is saved alone as a PNG.
            Assert.True(_client.SaveImageAs(Tiff("b.tif", 3), F("b3.png"), 3));
            Assert.Equal(new[] { 120 }, Widths(F("b3.png")));
            var pages = new[] { 3, 1 };
            // Pages are written in the order given, 3 and then 1.
            Assert.True(_client.SavePagesAs(F("b.tif"), F("b31.tif"), pages));
            Assert.Equal(new[] { 120, 100 }, Widths(F("b31.tif")));

            Assert.False(_client.SaveImageAs(F("b.tif"), F("b0.png"), 0)); // pages count from 1
            Assert.False(_client.SavePDFPage(F("b.tif"), F("x.pdf"), 1)); // a PDF page needs a PDF
            Assert.False(_client.SaveTiffPage(F("a.pdf"), F("x.png"), 1)); // and a TIFF page a TIFF
        }

        [Fact]
        public void ConvertAndExportBetweenFormats()
        {
            Assert.True(_client.ConvertTiffFile(Tiff("a.tif", 2), F("a.pdf")));
            Assert.Equal(2, _client.GetPageCount(F("a.pdf")));
            var files = new[] { F("a.pdf") };
            // The round trip keeps the widths: 100 pixels at 100 dpi become one inch in the PDF
            // and 100 pixels again.
            Assert.True(_client.ConvertFiles(ref files, "tif"));
            Assert.Equal(new[] { 100, 110 }, Widths(F("a.tif")));
            Assert.False(File.Exists(F("a.pdf"))); // the original of another type goes

            var sources = new[] { F("a.tif"), Pdf("b.pdf", 1) };
            // With the overwrite flag set, out.pdf gets a.tif's two blank pages and b.pdf's page.
            Assert.True(_client.ExportSelectedFiles(ref sources, F("out.pdf"), true, false));
            Assert.True(_client.ExportFile(F("b.pdf"), F("out.pdf"), false, false)); // without Overwrite: added
            Assert.Equal(new[] { "", "", "P1", "P1" }, Texts(F("out.pdf")));

            // Queued exports: files of one type are merged, mixed ones exported into the destination's type.
            File.WriteAllText(F("1.txt"), "one");
            File.WriteAllText(F("2.txt"), "two");
            // Queued files wait until ExportQueuedFiles handles them by destination.
            _client.AddExportFile(F("1.txt"), F("all.txt"));
            _client.AddExportFile(F("2.txt"), F("all.txt"));
            _client.AddExportFile(F("a.tif"), F("mixed.tif"));
            _client.AddExportFile(F("b.pdf"), F("mixed.tif"));
            _client.ExportQueuedFiles();
            Assert.Equal("", _client.ErrorMessage);
            // The text files are joined with a form feed.
            Assert.Equal("one\ftwo", File.ReadAllText(F("all.txt")));
            // a.tif's two pages and b.pdf's one page end up in one TIFF.
            Assert.Equal(3, _client.GetPageCount(F("mixed.tif")));
        }

        [Fact]
        public void PdfTextAndFormFields()
        {
            Pdf("form.pdf", 2, true);
            // The whole text is also written to form.txt, with pages separated by a form feed.
            // Line breaks are removed before comparing.
            Assert.Equal("P1\fP2", _client.GetPDFText(F("form.pdf"), F("form.txt"), true).Replace("\r", "").Replace("\n", ""));
            Assert.True(File.Exists(F("form.txt")));
            // A page with a text layer counts as native, and a page converted from a scan does
            // not.
            Assert.True(_client.IsNativePDFPage(F("form.pdf"), 2));
            Assert.True(_client.ConvertTiffFile(Tiff("scan.tif", 1), F("scan.pdf")));
            Assert.False(_client.IsNativePDFPage(F("scan.pdf"), 1));

            Assert.Equal("A-100", _client.GetPDFFormField(F("form.pdf"), "Invoice"));
            string[] names = { "Invoice", "Nope" }, values = { "B-200", "x" };
            // The known field is still set when another name is unknown, and the message names the
            // missing field.
            Assert.Equal("No such form field: Nope", _client.SetPDFFormField(F("form.pdf"), ref names, ref values));
            Assert.Equal("B-200", _client.GetPDFFormField(F("form.pdf"), "Invoice"));
            // An unknown field reads as an empty string.
            Assert.Equal("", _client.GetPDFFormField(F("form.pdf"), "Nope"));
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(F("form.pdf"))) { doc.SecuritySettings.UserPassword = "s3cret"; doc.Save(F("locked.pdf")); }
            _client.PdfPassword = "s3cret";
            // The encrypted copy's field is read with the password set.
            Assert.Equal("B-200", _client.GetPDFFormField(F("locked.pdf"), "Invoice"));
        }

        [Fact]
        public void FolderListingMasksSortsAndSkips()
        {
            Directory.CreateDirectory(F("in"));
            foreach (var name in new[] { "page10.tif", "page2.tif", "a.pdf", "notes.txt", "STOPFILE.txt", "Thumbs.db" }) { File.WriteAllText(F("in/" + name), ""); }
            // The mask is a comma-separated list of extensions. The result is sorted so that page2
            // comes before page10, and notes.txt, STOPFILE.txt and Thumbs.db are left out.
            var listed = _client.GetFileList(F("in"), "tif,pdf").Select(Path.GetFileName).ToArray();
            Assert.Equal(new[] { "a.pdf", "page2.tif", "page10.tif" }, listed);
            // A full listing leaves out the job's OCR text files (txt).
            Assert.Equal(new[] { "a.pdf", "page10.tif", "page2.tif" }, _client.GetFileList(F("in"), "*", false, false).Select(Path.GetFileName).ToArray());
            // A wildcard mask matches only page2.tif.
            Assert.Equal(new[] { "page2.tif" }, _client.GetFileList(F("in"), "*2.tif").Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void BatchMoveSplitsAndLeavesFilesStillBeingWritten()
        {
            Directory.CreateDirectory(F("in"));
            Tiff("in/a.tif", 2);
            Pdf("in/b.pdf", 1);
            // Dated a minute back, these two count as finished. c.tif is held open and still being
            // written to below, so it does not.
            File.SetLastWriteTimeUtc(F("in/a.tif"), DateTime.UtcNow.AddMinutes(-1));
            File.SetLastWriteTimeUtc(F("in/b.pdf"), DateTime.UtcNow.AddMinutes(-1));
            // FileShare.ReadWrite lets the client open the file while this handle writes to it.
            using (var writing = new FileStream(F("in/c.tif"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                Directory.CreateDirectory(F("out"));
                // The loop below ends when the batch removes this stop file.
                File.WriteAllText(F("out/STOPFILE.txt"), "");
                // CopyToFolder returns before the batch ends. The loop keeps c.tif growing every
                // 50 ms for up to 15 seconds, until the stop file is gone.
                _client.CopyToFolder(F("out"), true, F("in"), true, true);
                // a scanner still writing c.tif
                for (int i = 0; i < 300 && File.Exists(F("out/STOPFILE.txt")); i++) { writing.WriteByte(1); writing.Flush(); Thread.Sleep(50); }
            }
            Assert.False(File.Exists(F("out/STOPFILE.txt")));
            // a.tif is split into its pages, and b.pdf is copied with its text in b.txt.
            Assert.Equal(new[] { "a.tif", "a_0002.tif", "b.pdf", "b.txt" }, Directory.GetFiles(F("out")).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.Equal("P1", File.ReadAllText(F("out/b.txt")).Trim()); // the PDF's text beside it
            Assert.Equal(new[] { "c.tif" }, Directory.GetFiles(F("in")).Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void DataFileBesidePdfIsSplitIntoOnePdfPerRecord()
        {
            Pdf("inv.pdf", 1);
            Directory.CreateDirectory(F("out"));
            File.WriteAllText(F("inv.xml"), "<Batch><Invoice><No>1</No></Invoice><Invoice><No>2</No></Invoice></Batch>");
            // The data file is found beside the PDF, by the same base name.
            Assert.Equal(F("inv.xml"), _client.GetDataFile(F("inv.pdf")));
            Assert.True(_client.IsSplitDataFile(F("inv.xml")));
            // Two records give two PDFs, each with its own record file, and the sources are
            // removed.
            Assert.Equal(2, _client.SplitDataFile(F("inv.pdf"), F("out/inv.pdf"), "/Batch/Invoice", false));
            // Each record is written alone, numbered like split pieces.
            Assert.Equal("<Invoice><No>2</No></Invoice>", File.ReadAllText(F("out/inv_0002.xml")));
            Assert.True(File.Exists(F("out/inv_0001.pdf")) && !File.Exists(F("inv.pdf")) && !File.Exists(F("inv.xml")));

            Pdf("rec.pdf", 1);
            File.WriteAllText(F("rec.json"), "{\"records\":[{\"no\":1},{\"no\":2}]}");
            // JSON is addressed as if it were XML: the top level is "root" and array elements are
            // "item".
            Assert.Equal(2, _client.SplitDataFile(F("rec.pdf"), F("out/rec.pdf"), "/root/records/item"));
            Assert.Equal("{\"no\":2}", File.ReadAllText(F("out/rec_0002.json")));
            Assert.Equal(0, _client.SplitDataFile(F("rec.pdf"), F("out/rec.pdf"), "/none")); // nothing matched: exported as it is
        }

        [Fact]
        public void PrintSendsEveryPdfPageToTheFilePrinter()
        {
            // run.sh's file printer (006_SimpleFileEditorClient/example/file-printer.sh) writes each job where its device says
            if (Environment.GetEnvironmentVariable("CUPS_SERVER") == null) { Environment.SetEnvironmentVariable("CUPS_SERVER", "127.0.0.1:6631"); }
            // lpstat -v prints the printer's device URI. The text after "tofile:" (7 characters)
            // is the path of the output file.
            var lpstat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("lpstat", "-v FilePrinter") { UseShellExecute = false, RedirectStandardOutput = true });
            var device = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            var printed = new FileInfo(device.Substring(device.IndexOf("tofile:") + 7).Trim());
            // One second of slack before the print call, so a write in that same second still
            // counts.
            var before = DateTime.UtcNow.AddSeconds(-1);

            _client.PrintPDF(Pdf("a.pdf", 3));

            // Polls up to 100 times at 100 ms intervals, about 10 seconds in all.
            for (int i = 0; i < 100 && !(printed.Exists && printed.LastWriteTimeUtc >= before); i++) { Thread.Sleep(100); printed.Refresh(); }
            Assert.True(printed.Exists && printed.LastWriteTimeUtc >= before, "nothing printed to " + printed.FullName);
            // The PostScript page-count comment shows that all three PDF pages were printed.
            Assert.Contains("%%Pages: 3", File.ReadAllText(printed.FullName));
        }

        [Fact]
        public void ProcessTurnsInvertsAndScalesEveryPage()
        {
            // Turns each page 90 degrees and scales it to 50 percent: the 80-pixel height becomes
            // a 40-pixel width.
            _client.ProcessFile(Tiff("a.tif", 2), false, false, 90, false, false, false, true, true, false, 50);
            Assert.Equal(new[] { 40, 40 }, Widths(F("a.tif")));
            Assert.Equal(40 * 55, BlackPixels(F("a.tif"), 1)); // white turned black, 110 x 80 turned and halved

            // Turning a PDF by 180 degrees sets the page's rotation instead of redrawing the page.
            _client.ProcessFile(Pdf("a.pdf", 1), false, false, 180, false, false, false, false, false, false, 0);
            // Atalasoft's PdfDoc reads the page's rotation, and Close is called before Texts opens
            // the file again.
            var doc = new Atalasoft.PdfDoc.PdfDocument(F("a.pdf"));
            Assert.Equal(Atalasoft.PdfDoc.PdfPageRotation.Rotate180, doc.Pages[0].Rotation);
            doc.Close();
            Assert.Equal(new[] { "P1" }, Texts(F("a.pdf"))); // only turned: the content stays
        }

        [Fact]
        public void RotateEvenOrOddPages()
        {
            // With these flags, pages 1 and 3 turn 90 degrees and become 80 wide, while page 2
            // stays 110 wide.
            _client.RotateEvenOdd(Tiff("a.tif", 3), false, true, 90);
            Assert.Equal(new[] { 80, 110, 80 }, Widths(F("a.tif")));
            // The other flag turns only page 2, by 270 degrees.
            _client.RotateEvenOdd(Pdf("a.pdf", 2), true, false, 270);
            var doc = new Atalasoft.PdfDoc.PdfDocument(F("a.pdf"));
            Assert.Equal(new[] { Atalasoft.PdfDoc.PdfPageRotation.None, Atalasoft.PdfDoc.PdfPageRotation.Rotate270 }, doc.Pages.Select(p => p.Rotation).ToArray());
            doc.Close();
            Assert.Equal(new[] { "P1", "P2" }, Texts(F("a.pdf"))); // the content stays
        }

        [Fact]
        public void CropTakesTheRegionOfThePage()
        {
            using (var page = new AtalaImage(200, 100, PixelFormat.Pixel24bppBgr, Color.Gray)) { page.Save(F("c.png"), new PngEncoder(), null); }
            // The region at (150, 50), 100 x 100 in size, runs past the 200 x 100 page, so it is
            // clipped to 50 x 50. With true the output is bilevel, as the depth check shows.
            _client.CropImage(F("c.png"), F("crop.tif"), 150, 50, 100, 100, 1, true);
            using (var crop = new AtalaImage(F("crop.tif"), 0, null))
            {
                Assert.Equal(new Size(50, 50), crop.Size); // clipped to the page
                Assert.Equal(1, crop.ColorDepth);
            }
        }

        [Fact]
        public void ImprintTextOnTheChosenPagesAndQrCodeOfTheIndexValues()
        {
            Tiff("a.tif", 3);
            // Pages 2 to 2, so only the middle page gets black pixels.
            _client.ImprintImage(F("a.tif"), 2, 2, "BATCH 7");
            // Math.Sign turns each count into 0 or 1.
            Assert.Equal(new[] { 0, 1, 0 }, Enumerable.Range(0, 3).Select(i => Math.Sign(BlackPixels(F("a.tif"), i))).ToArray());

            // Reloads the job with QR imprinting on.
            LoadJob(true);
            using (var page = new AtalaImage(400, 400, PixelFormat.Pixel24bppBgr, Color.White)) { page.Save(F("q.tif"), new TiffEncoder(), null); }
            // The index values are separated by "|".
            _client.ImprintIndexValues = "INV-1|ACME";
            _client.ImprintImage(F("q.tif"), 1, 0, "");
            using (var page = new AtalaImage(F("q.tif"), 0, null))
            using (var bitmap = page.ToBitmap())
            {
                // ZXing decodes the QR code from a GDI bitmap of the first page.
                var result = new ZXing.BarcodeReader().Decode(bitmap);
                Assert.NotNull(result);
                Assert.Equal("INV-1,ACME", result.Text); // joined by the log's column delimiter
            }
        }

        [Fact]
        public void BurnDrawsThePageAnnotationsIntoTheImage()
        {
            using (var page = new AtalaImage(200, 100, PixelFormat.Pixel24bppBgr, Color.White)) { page.Save(F("a.tif"), new TiffEncoder(), null); }
            // a black rectangle on the page's annotation layer, as the viewer saves it
            using (var viewer = new Atalasoft.Annotate.UI.AnnotateViewer())
            {
                var layer = new Atalasoft.Annotate.UI.LayerAnnotation();
                viewer.Annotations.Layers.Add(layer);
                layer.Items.Add(new Atalasoft.Annotate.UI.RectangleAnnotation { Bounds = new RectangleF(10, 10, 50, 40), Fill = new Atalasoft.Annotate.AnnotationBrush(Color.Black) });
                // The layer is saved as XMP bytes, which go into the first page's XmpData tag.
                var xmp = viewer.Annotations.Save(layer, new Atalasoft.Annotate.Formatters.XmpFormatter());
                using (var tiff = new Atalasoft.Imaging.Codec.Tiff.UpdateableTiffFile(F("a.tif")))
                {
                    tiff.ReplaceTiffTag(0, new Atalasoft.Imaging.Codec.Tiff.TiffTag(Atalasoft.Imaging.Codec.Tiff.TiffTagID.XmpData, xmp, Atalasoft.Imaging.Codec.Tiff.TiffTagDataType.Byte));
                    tiff.Save(F("a.tif"));
                }
            }
            // The annotation alone adds no pixels to the image.
            Assert.Equal(0, BlackPixels(F("a.tif"), 0));
            _client.BurnAnnotations(F("a.tif"), false);
            // The band allows for edge pixels: from 90 percent of 50 x 40 up to 51 x 41.
            Assert.InRange(BlackPixels(F("a.tif"), 0), 50 * 40 * 9 / 10, 51 * 41);
            using (var fs = File.OpenRead(F("a.tif"))) { Assert.Null(new Atalasoft.Imaging.Metadata.XmpParser().BytesFromImage(fs, 0)); } // no layer left

            _client.BurnAnnotations(F("a.tif"), true); // the demo mark
            // The demo mark adds more black than the rectangle alone could hold.
            Assert.True(BlackPixels(F("a.tif"), 0) > 51 * 41);
        }

        /// <summary>
        /// Counts pixels with brightness below 0.5 across the whole given frame.
        /// </summary>
        private static int BlackPixels(string file, int frame)
        {
            using (var page = new AtalaImage(file, frame, null))
            {
                var count = 0;
                for (int y = 0; y < page.Height; y++)
                    for (int x = 0; x < page.Width; x++)
                        if (page.GetPixelColor(x, y).GetBrightness() < 0.5) { count++; }
                return count;
            }
        }

        /// <summary>
        /// An ImageSource over a fixed list. _next is the cursor that acquire and skip move forward
        /// and reset sets back to 0.
        /// </summary>
        private class ListSource : ImageSource
        {
            private readonly IList<AtalaImage> _images;
            private int _next;

            public ListSource(IList<AtalaImage> images) { _images = images; }

            /// <summary>
            /// Returns the image at the cursor and moves the cursor forward.
            /// </summary>
            protected override ImageSourceNode LowLevelAcquireNextImage() { return new ImageSourceNode(_images[_next++], null); }
            protected override bool LowLevelHasMoreImages() { return _next < _images.Count; }
            protected override int LowLevelTotalImages() { return _images.Count; }
            protected override void LowLevelReset() { _next = 0; }
            protected override void LowLevelSkipNextImage() { _next++; }
            protected override void LowLevelDispose() { }
            protected override bool LowLevelFlushOnReset() { return true; }
        }
    }
}

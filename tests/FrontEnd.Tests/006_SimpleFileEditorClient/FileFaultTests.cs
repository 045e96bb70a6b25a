/*
 * Checks an activated FileClient on a barcode near a page's top edge, a password-protected PDF, an
 * imprint on one page of a PDF, a TIFF in pixels per centimetre, and saves into folders that do
 * not exist yet. The constructor writes a job that holds only a stop-file name into a temporary
 * folder for this instance, activates the client and loads the job, and every test then uses that
 * one client. EdgePage draws a Code 128 with ZXing onto a 200 dpi TIFF. TextPdf writes a small PDF
 * by hand, with a correct cross-reference table.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Simple.FileEditor.Client;
using Xunit;
using ZXing;
using ZXing.Common;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's barcodes at a page's edge and on PDF pages, an imprint on one PDF page, TIFF resolution in pixels per
    /// centimetre, and page saves into a new folder, as the host calls them on the activated
    /// FileClient; the files are made here.
    /// </summary>
    public class FileFaultTests : IDisposable
    {
        /// <summary>
        /// The only batch setting here is the stop-file name.
        /// </summary>
        private const string Job = @"<?xml version=""1.0"" encoding=""utf-8""?>
<SIMPLE_CONFIG><JALNONIX_JOB>
  <BATCH><STOP_FILE>STOPFILE.txt</STOP_FILE></BATCH>
</JALNONIX_JOB></SIMPLE_CONFIG>";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "filefaults-" + Guid.NewGuid().ToString("N"));
        private readonly FileClient _client = new FileClient();

        public FileFaultTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(F("job.xml"), Job);
            Assert.True(_client.Activate(true));
            Assert.Equal(string.Empty, _client.LoadSettings(F("job.xml")));
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        private string F(string name) { return Path.Combine(_dir, name); }

        /// <summary>A 1700x2200 TIFF page at 200 dpi with a Code 128 at y = 150.</summary>
        private string EdgePage()
        {
            // A 600 x 120 pixel symbol with a 10-pixel quiet zone. Drawn at (200, 150), it starts
            // 150 pixels, or 0.75 inch at 200 dpi, from the top edge.
            var code128 = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 600, Height = 120, Margin = 10 } };
            using (var page = new Bitmap(1700, 2200))
            {
                using (var g = Graphics.FromImage(page)) { g.Clear(Color.White); g.DrawImage(code128.Write("EDGE-150"), 200, 150); }
                page.Save(F("edge.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            using (var image = new AtalaImage(F("edge.png"), 0, null))
            using (var fs = File.Create(F("edge.tif")))
            {
                // The resolution is set before encoding, so the TIFF records 200 dpi.
                image.Resolution = new Dpi(200, 200, ResolutionUnit.DotsPerInch);
                new TiffEncoder().Save(fs, image, null);
            }
            return F("edge.tif");
        }

        /// <summary>A PDF whose page i (from 1) shows the text Pi in Helvetica.</summary>
        private string TextPdf(int pages)
        {
            // Page i's content stream becomes object 2 + 2i and its page becomes object 3 + 2i,
            // after the catalog (1), the page tree (2) and the font (3) that are inserted in
            // front. The length 32 plus the digits of i is the byte count of the stream text; for
            // i = 1 it is 33.
            var objects = Enumerable.Range(1, pages).SelectMany(i => new[]
            {
                "<< /Length " + (32 + i.ToString().Length) + " >>\nstream\nBT /F1 24 Tf 72 700 Td (P" + i + ") Tj ET\nendstream",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (2 + 2 * i) + " 0 R >>"
            }).ToList();
            // The Kids list names the page objects 5, 7, and so on, and /Count is the number of
            // pages.
            objects.InsertRange(0, new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [" + string.Join(" ", Enumerable.Range(1, pages).Select(i => (3 + 2 * i) + " 0 R")) + "] /Count " + pages + " >>", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" });
            var pdf = new StringBuilder("%PDF-1.4\n");
            // Records each object's byte offset before appending it. ASCII makes characters equal
            // bytes, so StringBuilder lengths are valid offsets.
            var offsets = objects.Select((o, i) => { var at = pdf.Length; pdf.Append(i + 1).Append(" 0 obj\n").Append(o).Append("\nendobj\n"); return at; }).ToList();
            var xref = pdf.Length;
            // Entry 0 is the head of the free list. Each entry is a ten-digit offset, generation
            // 00000 and "n", which makes 20 bytes with the trailing space and newline.
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            // startxref gives the byte offset of the xref keyword, recorded before the table was
            // written.
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllText(F("text.pdf"), pdf.ToString(), Encoding.ASCII);
            return F("text.pdf");
        }

        [Fact]
        public void BarcodeNearTheTopOfAPageIsRead()
        {
            // Reads page 1 with any barcode type and returns the decoded text.
            Assert.Equal("EDGE-150", _client.ReadBarcodes(EdgePage(), "Unknown or all", false, 1));
        }

        [Fact]
        public void BarcodesOfAProtectedPdfPageAreRead()
        {
            // The TIFF is converted to a PDF first, then PdfSharp saves an encrypted copy that
            // needs a user password.
            Assert.True(_client.ConvertTiffFile(EdgePage(), F("edge.pdf")));
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(F("edge.pdf"))) { doc.SecuritySettings.UserPassword = "s3cret"; doc.Save(F("locked.pdf")); }
            _client.PdfPassword = "s3cret"; // a protected PDF's page is read with it
            // The same read on the locked copy works once the password is set.
            Assert.Equal("EDGE-150", _client.ReadBarcodes(F("locked.pdf"), "Unknown or all", false, 1));
        }

        [Fact]
        public void ImprintOnOnePdfPageKeepsTheTextOfTheOthers()
        {
            var pdf = TextPdf(2);
            // Imprints page 1 only of the two-page PDF.
            _client.ImprintImage(pdf, 1, 1, "STAMP");
            // After the imprint, page 1 gives no text, while page 2 still reads P2.
            Assert.Equal(string.Empty, _client.GetPDFText(pdf, "", true, 1).Trim());
            Assert.Equal("P2", _client.GetPDFText(pdf, "", true, 2).Trim());
        }

        [Fact]
        public void TiffInPixelsPerCentimetreKeepsItsSizeInAPdf()
        {
            using (var image = new AtalaImage(600, 400, PixelFormat.Pixel24bppBgr, Color.White))
            using (var fs = File.Create(F("cm.tif")))
            {
                // 39.37 dots per centimetre is 100 dpi, because 39.37 x 2.54 is about 100.
                image.Resolution = new Dpi(39.37, 39.37, ResolutionUnit.DotsPerCentimeter);
                new TiffEncoder().Save(fs, image, null);
            }
            Assert.True(_client.ConvertTiffFile(F("cm.tif"), F("cm.pdf")));
            var page = PdfSharp.Pdf.IO.PdfReader.Open(F("cm.pdf"), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Pages[0];
            // 600 x 400 pixels at 100 dpi are 6 x 4 inches, which is 432 x 288 points at 72 points
            // an inch. The 0 is the number of decimal places compared.
            Assert.Equal(432, page.Width.Point, 0);
            Assert.Equal(288, page.Height.Point, 0);
        }

        [Fact]
        public void SaveTiffPageAndCropIntoAFolderNotYetMade()
        {
            var tif = EdgePage();
            // Neither "new" nor "other" exists under _dir, so both calls have to create their
            // folder.
            Assert.True(_client.SaveTiffPage(tif, F("new/page.tif"), 1));
            // Crops an 800 x 400 region from the corner of page 1.
            _client.CropImage(tif, F("other/crop.tif"), 0, 0, 800, 400, 1, false);
            Assert.True(File.Exists(F("other/crop.tif")));
        }
    }
}

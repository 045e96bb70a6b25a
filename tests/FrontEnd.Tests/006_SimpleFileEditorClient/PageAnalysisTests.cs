/*
 * Checks FileClient's tag replacement, page rotation, blank and pixel analysis, zone measuring and
 * reading, and password-protected PDF handling on pages drawn at run time. Each test gets its own
 * temp folder and an activated client, with a one-field job loaded by the constructor. Drawn
 * paints a known page. Tiff turns that page into a bilevel 150 dpi TIFF, which it can also turn
 * through the client itself. Pixels renders a file as rows of '#' and '.' so two pages can be
 * compared exactly. ProtectedPdf builds an encrypted two-page PDF for the PDF tests, and Dispose
 * closes any viewer forms and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Simple.FileEditor.Client;
using Xunit;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's tags, auto-rotation, page analysis, zone registration and matching and protected PDFs, as the host
    /// calls them on the activated FileClient (an unregistered install). Auto-rotation of ProcessFile sits behind
    /// the FineReader licence, which stays off: its test calls what ProcessFile runs after the check. Words and
    /// page orientation come from the OCR engine (tesseract behind the stand-in).
    /// </summary>
    public class PageAnalysisTests : IDisposable
    {
        /// <summary>
        /// Job settings written by LoadJob. {0} is the only format item and takes the index field's
        /// template, so any other brace added to this XML would make string.Format throw. PDF_X and
        /// PDF_Y of 100 are the resolution at which MatchZoneToText's zone coordinates are given,
        /// as worked out in that test.
        /// </summary>
        private const string Job = @"<?xml version=""1.0"" encoding=""utf-8""?>
<SIMPLE_CONFIG><JALNONIX_JOB>
  <BATCH><STOP_FILE>STOPFILE.txt</STOP_FILE></BATCH>
  <INDEX><FIELD_LIST><FIELD><NUMBER>1</NUMBER><NAME>Invoice</NAME><TYPE>OCR</TYPE><TEMPLATE>{0}</TEMPLATE></FIELD></FIELD_LIST></INDEX>
  <ADVANCED><PDF_X>100</PDF_X><PDF_Y>100</PDF_Y></ADVANCED>
</JALNONIX_JOB></SIMPLE_CONFIG>";

        /// <summary>
        /// Line i is drawn at y 40 + 48 * i, so the seventh line starts at y 328, well above the
        /// rule at y 600 that CountPixels and FindYCoordinate measure. The second line holds the
        /// number that the zone tests look for.
        /// </summary>
        private static readonly string[] Lines =
        {
            "INVOICE", "Invoice Number: INV-204518", "Date: 2024-03-12", "Acme Supplies, 12 Market Street",
            "Three boxes of paper at 15.00 each", "Delivery within five working days", "Total due: 1,250.00",
        };

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pages-" + Guid.NewGuid().ToString("N"));
        private readonly FileClient _client = new FileClient();
        /// <summary>
        /// Forms opened by the viewer test are kept here so that Dispose closes them even when an
        /// assertion fails partway.
        /// </summary>
        private readonly List<Form> _forms = new List<Form>();

        public PageAnalysisTests()
        {
            // The folder must exist before LoadJob writes job.xml into it.
            Directory.CreateDirectory(_dir);
            // Every test relies on an activated client, so a failed activation fails the
            // constructor and with it every test.
            Assert.True(_client.Activate(true));
            LoadJob("Invoice");
        }

        public void Dispose()
        {
            foreach (var f in _forms) { f.Close(); f.Dispose(); }
            // Cleanup errors are swallowed so that a file still held open cannot turn a passing
            // test into a failure.
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        private string F(string name) { return Path.Combine(_dir, name); }

        private void LoadJob(string template)
        {
            File.WriteAllText(F("job.xml"), string.Format(Job, template));
            // The tests take an empty result from LoadSettings as a clean load.
            Assert.Equal(string.Empty, _client.LoadSettings(F("job.xml")));
        }

        /// <summary>A 1000 x 800 page with the text lines from (60 + dx, 40 + dy) and a line across at y 600, with a black border on the left when asked.</summary>
        private static Bitmap Drawn(int dx = 0, int dy = 0, bool text = true, bool border = false)
        {
            var bmp = new Bitmap(1000, 800, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font("DejaVu Sans", 26, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                // Lines are drawn only when text is true. dx and dy shift the whole block, which
                // is how GetZoneAdjustment's moved page is made (30 right, 20 down).
                for (int i = 0; text && i < Lines.Length; i++) { g.DrawString(Lines[i], font, Brushes.Black, 60 + dx, 40 + dy + 48 * i); }
                // The rule does not move with dx and dy. It always covers x 60 to 859 on rows 600
                // to 602.
                if (text) { g.FillRectangle(Brushes.Black, 60, 600, 800, 3); }
                // The left border is 12 pixels wide and full height. AutoRotatePage is expected to
                // erase it.
                if (border) { g.FillRectangle(Brushes.Black, 0, 0, 12, bmp.Height); }
            }
            return bmp;
        }

        /// <summary>The page as a bilevel 150 dpi TIFF, turned clockwise by angle degrees.</summary>
        private string Tiff(string name, Bitmap bmp, int angle)
        {
            // The upright page is written first and then rotated in place by the client. Passing
            // true for both even and odd pages turns every page.
            Tiff(name, bmp);
            _client.RotateEvenOdd(F(name), true, true, angle);
            return F(name);
        }

        private string Tiff(string name, Bitmap bmp)
        {
            // The bitmap is disposed here, so callers hand over a fresh one from Drawn each time.
            using (bmp)
            using (var color = AtalaImage.FromBitmap(bmp))
            using (var page = color.GetChangedPixelFormat(PixelFormat.Pixel1bppIndexed))
            {
                // 150 dpi is the page resolution to which MatchZoneToText scales its 100 dpi zone.
                page.Resolution = new Dpi(150, 150, ResolutionUnit.DotsPerInch);
                page.Save(F(name), new TiffEncoder(), null);
            }
            return F(name);
        }

        /// <summary>The dark pixels of the page, as a string of rows.</summary>
        private static string Pixels(string file)
        {
            using (var page = new AtalaImage(file, 0, null))
            {
                // A pixel with a red component under 128 becomes '#', anything else '.', and rows
                // are joined by newlines. A 1000 by 800 page gives 800 rows of 1000 characters, so
                // equal strings mean pixel-identical pages.
                return string.Join("\n", Enumerable.Range(0, page.Height).Select(y => new string(Enumerable.Range(0, page.Width).Select(x => page.GetPixelColor(x, y).R < 128 ? '#' : '.').ToArray())));
            }
        }

        [Fact]
        public void ReplaceTags_PutsInTheJobFolderCharactersAndTodaysDate()
        {
            // %CONFIGFILEFOLDER% becomes the folder of the job file passed in, %TAB% becomes a
            // tab, and %DATE% becomes today's date as yyyy-MM-dd.
            Assert.Equal(_dir + "/Out\t" + DateTime.Now.ToString("yyyy-MM-dd"), _client.ReplaceTags("%CONFIGFILEFOLDER%/Out%TAB%%DATE%", F("job.xml")));
            LoadJob("Date: %DATE%"); // a template that reads a date: %DATE% is the template's
            // With that template loaded, %DATE% is left untouched in the output, while %10%
            // becomes the character with code 10, a line feed.
            Assert.Equal("Out%DATE%\n", _client.ReplaceTags("Out%DATE%%10%", F("job.xml")));
        }

        [Fact]
        public void AutoRotate_TurnsEveryPageUpright_AfterTheFineReaderCheck()
        {
            // A page turned 180 degrees is passed to ProcessFile with its seventh argument true,
            // the only flag set.
            var file = Tiff("turned.tif", Drawn(), 180);
            _client.ProcessFile(file, false, false, 0, false, false, true, false, false, false, 0);
            // The expected page is rebuilt through the same Tiff path, so both sides went through
            // identical conversion and rotation.
            Assert.Equal(Pixels(Tiff("expected.tif", Drawn(), 180)), Pixels(file)); // not licensed: left as it is
            new Simple.ImageEdit.FileClient().AutoRotate(file); // what ProcessFile runs when FineReader is licensed
            // After AutoRotate the page must equal the upright drawing pixel for pixel.
            Assert.Equal(Pixels(Tiff("upright.tif", Drawn())), Pixels(file));
        }

        [Fact]
        public void AutoRotatePage_TurnsThePageUprightAndErasesTheBorder()
        {
            // The expected result is the border-free upright drawing, so the border must be gone
            // as well as the quarter turn undone.
            var file = Tiff("turned.tif", Drawn(border: true), 90);
            Assert.True(_client.AutoRotatePage(file, 0, true));
            Assert.Equal(Pixels(Tiff("upright.tif", Drawn())), Pixels(file));
            // A second call on the now upright page, with false as the last argument, returns
            // false. Page indexes here start at 0, so index 1 on this one-page TIFF is out of
            // range.
            Assert.False(_client.AutoRotatePage(file, 0, false));
            Assert.Throws<ArgumentOutOfRangeException>(() => _client.AutoRotatePage(file, 1, false));
        }

        [Fact]
        public void IsBlankPage_ByTheShareOfDarkPixels()
        {
            // A white page is blank at a 0.5 threshold and the text page is not. A missing file
            // throws rather than counting as blank.
            Assert.True(_client.IsBlankPage(Tiff("blank.tif", Drawn(text: false)), 0.5f));
            Assert.False(_client.IsBlankPage(Tiff("text.tif", Drawn()), 0.5f));
            Assert.Throws<FileNotFoundException>(() => _client.IsBlankPage(F("missing.tif"), 0.5f));
        }

        [Fact]
        public void CountPixels_CountsTheDarkPixelsOfTheRegionAndWritesIt()
        {
            var file = Tiff("page.tif", Drawn());
            // The region starts at x 100, y 590 and is 400 by 30, covering rows 590 to 619 and
            // columns 100 to 499. That takes in the whole 3-row rule at rows 600 to 602 and no
            // text: 400 * 3 = 1200 dark pixels. The region is also saved to region.png at its own
            // 400 by 30 size.
            Assert.Equal(400 * 3, _client.CountPixels(file, 0, 100, 590, 400, 30, F("region.png")));
            using (var region = new AtalaImage(F("region.png"), 0, null)) { Assert.Equal(new Size(400, 30), region.Size); }
        }

        [Fact]
        public void FindYCoordinate_FindsTheBoxLine()
        {
            var file = Tiff("page.tif", Drawn());
            // Starting from y 400, the search meets the rule at rows 600 to 602 and 605 comes
            // back. Starting at 610, past the rule, gives -1. Page indexes start at 0, so 3 is out
            // of range on a one-page file.
            Assert.Equal(605, _client.FindYCoordinate(file, 0, 400, 500, 5));
            Assert.Equal(-1, _client.FindYCoordinate(file, 0, 610, 500, 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => _client.FindYCoordinate(file, 3, 0, 500, 0));
        }

        [Fact]
        public void GetZoneAdjustment_MeasuresHowFarTheRegistrationTextMoved()
        {
            // The registration box is measured on the unshifted page, so the adjustment is
            // relative to where the text is drawn by default.
            var box = new Simple.ImageEdit.FileClient().FindAllTextBoundingBoxes(Tiff("form.tif", Drawn()), "Invoice Number:").Single();
            var moved = Tiff("moved.tif", Drawn(30, 20));
            // The text is given in lower case and is still found on the moved page; page numbers
            // start at 1 here. The shift comes back as x then y, within 2 pixels of the 30 and 20
            // used to draw it.
            var adjustment = _client.GetZoneAdjustment(moved, 1, (int)box.X, (int)box.Y, (int)box.Width, (int)box.Height, "invoice number:");
            Assert.InRange(adjustment[0], 28, 32);
            Assert.InRange(adjustment[1], 18, 22);
            // Text that is not on the page yields a zero shift rather than an error.
            Assert.Equal(new[] { 0, 0 }, _client.GetZoneAdjustment(moved, 1, (int)box.X, (int)box.Y, (int)box.Width, (int)box.Height, "Receipt"));
        }

        [Fact]
        public void MatchZoneToText_ReadsTheWordsInTheZone()
        {
            // Scaled by 150 / 100, the zone 220, 62, 200 by 12 becomes 330, 93, 300 by 18, which
            // covers the number on the second line. Page numbers start at 1, so page 2 of this
            // one-page file reads as empty rather than throwing.
            var file = Tiff("page.tif", Drawn());
            // The zone is given at the job's 100 dpi; the page is at 150 dpi. The number sits from x 300 at y 88 (150 dpi).
            Assert.Equal("INV-204518", _client.MatchZoneToText(file, 1, 220, 62, 200, 12));
            Assert.Equal(string.Empty, _client.MatchZoneToText(file, 2, 220, 62, 200, 12));
        }

        [Fact]
        public void PasswordBox_GivesWhatIsTyped()
        {
            // PasswordBox blocks until its dialog closes, so the dialog is filled in from a
            // Windows Forms timer. The timer keeps ticking in the dialog's message loop and polls
            // every 100 ms.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Password");
                if (box == null) { return; }
                // The timer is stopped first so that a later tick cannot act on the dialog while
                // it closes.
                timer.Stop();
                box.Controls.OfType<TextBox>().Single().Text = "s3cret";
                ((Button)box.AcceptButton).PerformClick();
            };
            timer.Start();
            // The timer finds the dialog by the title Password, not by the prompt text passed
            // here.
            Assert.Equal("s3cret", _client.PasswordBox("Password of invoice.pdf", ""));
            timer.Dispose();
        }

        /// <summary>A two-page PDF opened only with the user password "s3cret"; page i has a box 100 * i by 50 points and the text "Page i".</summary>
        private string ProtectedPdf(string userPassword = "s3cret")
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Atalasoft.PdfDoc.PdfDocument).TypeHandle); // PDFsharp gets the system's fonts
            using (var doc = new PdfSharp.Pdf.PdfDocument())
            {
                for (int i = 1; i <= 2; i++)
                {
                    var page = doc.AddPage();
                    using (var g = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
                    {
                        // Page i's box is 100 * i by 50 points at (72, 72). At 72 dpi that is 200
                        // by 50 pixels on page 2, the count checked later.
                        g.DrawRectangle(PdfSharp.Drawing.XBrushes.Black, 72, 72, 100 * i, 50);
                        // The text sits at y 400 points, below the 300 rows counted later, so only
                        // the box is counted.
                        g.DrawString("Page " + i, new PdfSharp.Drawing.XFont("DejaVu Sans", 20), PdfSharp.Drawing.XBrushes.Black, 72, 400);
                    }
                }
                // With an empty user password the file opens for anyone while the owner password
                // still restricts it, which the owner-only test relies on.
                doc.SecuritySettings.UserPassword = userPassword;
                doc.SecuritySettings.OwnerPassword = "owner";
                // This denial of modification is what makes PdfReader's default open fail in the
                // owner-only test.
                doc.SecuritySettings.PermitModifyDocument = false;
                doc.Save(F("protected.pdf"));
            }
            return F("protected.pdf");
        }

        [Fact]
        public void ProtectedPdf_OpensInTheFileOperationsWithItsPassword()
        {
            var pdf = ProtectedPdf();
            // At 72 dpi one PDF point is one pixel, so page 2's 200 by 50 point box becomes 200 *
            // 50 = 10000 dark pixels.
            _client.SetPDFResolution(72, 72);
            _client.PdfPassword = "wrong";
            // A wrong password gives a page count of 0 rather than an exception.
            Assert.Equal(0, _client.GetPageCount(pdf));
            _client.PdfPassword = "s3cret";
            Assert.Equal(2, _client.GetPageCount(pdf));
            // SaveTiffPage and GetPDFText number pages from 1.
            Assert.True(_client.SaveTiffPage(pdf, F("page2.tif"), 2));
            // No output file is given here. The 612 by 300 region from the corner holds the box
            // but not the text at y 400.
            Assert.Equal(200 * 50, _client.CountPixels(F("page2.tif"), 0, 0, 0, 612, 300));
            Assert.Equal("Page 2", _client.GetPDFText(pdf, "", true, 2).Trim());
            Assert.True(_client.DeletePages(pdf, new[] { 1 })); // written over itself, it keeps its password
            _client.PdfPassword = "wrong";
            // The wrong password fails again, so the rewritten file is still encrypted.
            Assert.Equal(0, _client.GetPageCount(pdf));
        }

        [Fact]
        public void PdfRestrictedByAnOwnerPasswordOnly_OpensWithoutOneAndStaysRestricted()
        {
            // The user password is empty, so only the owner password is set.
            var pdf = ProtectedPdf("");
            // No PdfPassword is set, yet the pages count and the text reads.
            Assert.Equal(2, _client.GetPageCount(pdf));
            Assert.Equal("Page 2", _client.GetPDFText(pdf, "", true, 2).Trim());
            _client.PdfPassword = "owner";
            _client.RotateEvenOdd(pdf, true, true, 90); // written over itself
            // Opened for change without a password, the rewritten file still refuses, so the
            // restriction survives the rewrite.
            Assert.Throws<PdfSharp.Pdf.IO.PdfReaderException>(() => PdfSharp.Pdf.IO.PdfReader.Open(pdf).Dispose());
            // Import mode reads it anyway, and the second page (index 1) carries the 90-degree
            // turn.
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import)) { Assert.Equal(90, doc.Pages[1].Rotate); }
        }

        [Fact]
        public void ProtectedPdf_OpensInTheViewerWithItsPassword()
        {
            var pdf = ProtectedPdf();
            foreach (var password in new[] { "wrong", "s3cret" })
            {
                // A fresh form and viewer are made for each password, so the wrong-password
                // attempt leaves nothing behind for the right one.
                var form = new Form { Width = 900, Height = 700 };
                var viewer = new AnnoViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                _forms.Add(form);
                form.Show();
                // Pumping messages here makes sure the viewer's handle exists before it is given a
                // file.
                Application.DoEvents();
                // The password is set before Image so it is in place when the file is opened.
                viewer.PDFPassword = password;
                viewer.Image = pdf;
                // This lets the viewer finish loading before its state is read.
                Application.DoEvents();
                if (password == "wrong") { Assert.Equal(0, viewer.ColorDepth); } // no page shown
                else { Assert.Equal(2, viewer.PageCount); Assert.NotEqual(0, viewer.ColorDepth); }
            }
        }
    }
}

/*
 * Drives ScanForm through ScanRun for each scan flag and checks what lands on disk, what is left
 * in the feeder and what is stored in ScanError. Every sheet fed in has a known pixel width (41,
 * 42 and so on for the default source), so the order and number of scanned pages can be read back
 * from page widths. PageWidths turns PDF point widths back into pixels at the scan's dpi, and TIFF
 * frames are measured directly. Windows are driven by clicking named buttons and answering named
 * dialogs on the form's own thread, and all waits go through ScanRun.Assert.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using ScanProcess;
using Simple.FileFunctions;
using Xunit;

namespace FrontEnd.Tests.ScanProcessTests
{
    /// <summary>The scan jobs of 008, each started by its flags as Program.Main starts ScanForm.</summary>
    public class ScanFormTests
    {
        // a sheet of w pixels scanned at 200 dpi is w * 72 / 200 points wide in a PDF
        private static double[] PageWidths(string pdf, int dpi = 200)
        {
            // Example: a 41-pixel sheet at 200 dpi is 14.76 points wide, and 14.76 * 200 / 72
            // rounds back to 41. The dpi passed in must match the scan's resolution for the widths
            // to come out as sheet sizes.
            using (var doc = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
            { return doc.Pages.Cast<PdfPage>().Select(p => Math.Round(p.Width.Point * dpi / 72)).ToArray(); }
        }

        [Fact]
        public void BatchScansNumberedPagesPausesAndContinues()
        {
            using (var run = new ScanRun())
            {
                // Three sheets, 41 to 43 pixels wide. The job shows a prompt, so the window stays
                // open after the batch instead of closing.
                run.Feed("Scanner", 3);
                // Batch files are named from the save name, the _ separator and a three-digit
                // number, giving batch_001.png onward.
                run.Start(run.Out("batch.png"), run.Job(true), "-b");
                ScanRun.Assert(() => File.Exists(run.Out("batch_001.png")), "no first page");
                // The stop file exists while the batch runs.
                Assert.True(File.Exists(run.Out("STOP.txt")));

                // Pausing removes the stop file, leaves sheets in the feeder and turns the button
                // into Continue.
                run.Click("ScanPause");
                Assert.Equal("&Continue Scanning", run.Caption);
                Assert.False(File.Exists(run.Out("STOP.txt")));
                Assert.True(run.InFeeder("Scanner") >= 1);

                // Continuing scans the rest, and the caption returning to Continue Scanning marks
                // the end of the batch.
                run.Click("ScanPause");
                ScanRun.Assert(() => run.Caption == "&Continue Scanning", "the batch did not finish");
                Assert.Equal(new[] { "batch_001.png", "batch_002.png", "batch_003.png" },
                    Directory.GetFiles(Path.Combine(run.Dir, "out"), "batch_*").Select(Path.GetFileName).OrderBy(f => f));
                Assert.Equal(0, run.InFeeder("Scanner"));

                // Cancel closes the window and removes the stop file, and ScanError ends empty.
                run.Click("ScanCancel");
                Assert.True(run.Closed());
                Assert.False(File.Exists(run.Out("STOP.txt")));
                Assert.Equal("", Reg32.GetVBSetting("ScanError", "", "unset"));
            }
        }

        [Fact]
        public void FileScansTheFeederIntoOneFileAndCloses()
        {
            using (var run = new ScanRun())
            {
                // Two sheets go into one PDF, and -f closes the window by itself once it is done.
                run.Feed("Scanner", 2);
                run.Start(run.Out("doc.pdf"), run.Job(false), "-f");
                Assert.True(run.Closed());
                // Widths 41 and 42 show both sheets in feed order.
                Assert.Equal(new double[] { 41, 42 }, PageWidths(run.Out("doc.pdf")));
            }
        }

        [Fact]
        public void FileScansEverySheetIntoAMultiPageTiff()
        {
            using (var run = new ScanRun())
            {
                run.Feed("Scanner", 3);
                run.Start(run.Out("doc.tif"), run.Job(false), "-f");
                Assert.True(run.Closed());
                using (var tiff = System.Drawing.Image.FromFile(run.Out("doc.tif")))
                {
                    // Each frame's width identifies its sheet, so 41, 42, 43 means all three
                    // sheets in order.
                    var widths = Enumerable.Range(0, tiff.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page))
                        .Select(i => { tiff.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, i); return tiff.Width; });
                    Assert.Equal(new[] { 41, 42, 43 }, widths.ToArray());
                }
                Assert.Equal(0, run.InFeeder("Scanner"));
            }
        }

        /// <summary>
        /// Each case starts from a PDF whose pages are 100 and 200 pixels wide at 200 dpi and feeds
        /// one 41-pixel sheet. -i2 leaves three pages with the sheet as page 2, while -rp2 leaves
        /// two pages with the sheet in place of the old page 2.
        /// </summary>
        [Theory]
        [InlineData("-i2", new double[] { 100, 41, 200 })]
        [InlineData("-rp2", new double[] { 100, 41 })]
        public void InsertAndRescanPutTheSheetAtTheGivenPage(string flags, double[] widths)
        {
            using (var run = new ScanRun())
            {
                using (var doc = new PdfDocument())
                {
                    // Page widths are given in points for 100- and 200-pixel sheets at 200 dpi, so
                    // PageWidths reads them back as 100 and 200.
                    doc.AddPage().Width = XUnit.FromPoint(100 * 72.0 / 200);
                    doc.AddPage().Width = XUnit.FromPoint(200 * 72.0 / 200);
                    doc.Save(run.Out("doc.pdf"));
                }
                run.Feed("Scanner", 1);
                run.Start(run.Out("doc.pdf"), run.Job(false), flags);
                Assert.True(run.Closed());
                Assert.Equal(widths, PageWidths(run.Out("doc.pdf")));
            }
        }

        [Fact]
        public void SelectChoosesTheScannerLaterScansUse()
        {
            using (var run = new ScanRun())
            {
                run.Feed("A", 1);
                // B's one sheet is 40 + 100 + 1 = 141 pixels wide and A's is 41, so the width
                // shows which source was scanned.
                run.Feed("B", 1, 100);
                // -c needs no save file or job file and only shows the source dialog.
                run.Start("", "", "-c");
                run.Answer("SelectSourceDialog", d => ((ListBox)d.Controls.Find("Sources", true)[0]).SelectedItem = "B");
                Assert.True(run.Closed());

                run.Start(run.Out("doc.pdf"), run.Job(false), "-f");
                Assert.True(run.Closed());
                Assert.Equal(new double[] { 141 }, PageWidths(run.Out("doc.pdf")));
                // A's sheet is still in its feeder.
                Assert.Equal(1, run.InFeeder("A"));
            }
        }

        [Fact]
        public void SettingsSetTheResolutionOfLaterScans()
        {
            using (var run = new ScanRun())
            {
                run.Start("", "", "-s");
                run.Answer("ScanSettingsDialog", d => ((NumericUpDown)d.Controls.Find("Resolution", true)[0]).Value = 300);
                Assert.True(run.Closed());

                run.Feed("Scanner", 1);
                run.Start(run.Out("doc.pdf"), run.Job(false), "-f");
                Assert.True(run.Closed());
                // Read back at 300 dpi the sheet is 41 pixels, so the scan ran at 300 dpi. At 200
                // dpi its 14.76 points would read back as about 62.
                Assert.Equal(new double[] { 41 }, PageWidths(run.Out("doc.pdf"), 300));
            }
        }

        [Fact]
        public void RemovingTheStopFileStopsTheBatch()
        {
            using (var run = new ScanRun())
            {
                // Eight sheets leave time to stop the batch partway. Without a prompt the window
                // closes when the batch stops.
                run.Feed("Scanner", 8);
                run.Start(run.Out("batch.png"), run.Job(false), "-b");
                ScanRun.Assert(() => File.Exists(run.Out("batch_001.png")), "no first page");
                File.Delete(run.Out("STOP.txt"));
                Assert.True(run.Closed());
                Assert.True(run.InFeeder("Scanner") > 0);
                // Every sheet taken from the feeder became exactly one numbered file.
                Assert.Equal(8 - run.InFeeder("Scanner"), Directory.GetFiles(Path.Combine(run.Dir, "out"), "batch_*").Length);
            }
        }

        [Fact]
        public void InvalidFlagsAreReportedInScanErrorOnClose()
        {
            using (var run = new ScanRun())
            {
                // -x is not a valid flag. The job shows a prompt, so the window waits for Cancel.
                run.Start(run.Out("batch.png"), run.Job(true), "-x");
                // This waits until the flags have been run, so the error is recorded before Cancel
                // closes the window.
                run.Activated();
                run.Click("ScanCancel");
                Assert.True(run.Closed());
                Assert.Equal("Invalid scan parameters.", Reg32.GetVBSetting("ScanError", "", ""));
            }
        }

        [Fact]
        public void WithoutALicenceKeyNothingIsScanned()
        {
            using (var run = new ScanRun())
            {
                run.Feed("Scanner", 1);
                // The program is run itself under mono instead of through ScanRun, so its own
                // startup and licence check run, with no licence key set up.
                var start = new ProcessStartInfo("mono", "\"" + typeof(ScanForm).Assembly.Location + "\" SimpleScan \"" + run.Out("doc.pdf") + "\" \"\" -f")
                { UseShellExecute = false, RedirectStandardOutput = true };
                // The child process gets the same feeder through its own environment.
                start.EnvironmentVariables["SCANCONTROLS_FEEDER"] = Path.Combine(run.Dir, "feeder");
                using (var process = Process.Start(start))
                {
                    var output = process.StandardOutput.ReadToEnd();
                    Assert.True(process.WaitForExit(30000));
                    // The message is the whole of standard output. No file is written and the
                    // sheet stays in the feeder.
                    Assert.Equal("Scanning is not licensed. Closing", output);
                }
                Assert.False(File.Exists(run.Out("doc.pdf")));
                Assert.Equal(1, run.InFeeder("Scanner"));
            }
        }
    }
}

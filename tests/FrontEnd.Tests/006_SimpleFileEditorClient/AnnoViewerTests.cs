/*
 * Tests AnnoViewer as a shown control. Each file is made here in _dir: a multipage TIFF built from
 * PNGs, or a hand-assembled PDF. The viewer's private toolbar items and inner annotate viewer are
 * fetched by reflection and driven with synthetic clicks and mouse calls. Most tests save and then
 * open the same file in a fresh viewer to check what was stored. Application.DoEvents runs between
 * steps so queued window messages are handled before the next assertion. The printing test depends
 * on a print queue named FilePrinter reachable through lpstat, and the redaction test calls
 * PdfRedactor's static methods directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Atalasoft.Annotate.Pdf;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.WinControls;
using Simple.FileEditor.Client;
using Simple.ImageEdit;
using Xunit;

namespace FrontEnd.Tests.SimpleFileEditorClient
{
    /// <summary>
    /// AnnoViewer as its host shows it (in a form, under the test display): files are opened through
    /// Image, annotations made with its toolbar and the mouse on its viewer, saved with Save and read
    /// back by a new viewer; pages reordered by dragging a thumbnail. PdfRedactor is ImageViewer's
    /// redaction below its WPF editor.
    /// </summary>
    public class AnnoViewerTests : IDisposable
    {
        /// <summary>
        /// Every file a test makes lives under this one folder, so Dispose can delete them all
        /// together.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "annoviewer-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each shown form is recorded here so Dispose can close and dispose it.
        /// </summary>
        private readonly List<Form> _forms = new List<Form>();

        public AnnoViewerTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            foreach (var f in _forms) { f.Close(); f.Dispose(); }
            // Only IOException is ignored, for example a file still held open; any other exception
            // propagates out of Dispose.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        // ---- files made here ----

        /// <summary>A TIFF of white pages, page i with a black square at x = 20 + 60 i.</summary>
        private string MakeTiff(int pages)
        {
            var pngs = new string[pages];
            for (int i = 0; i < pages; i++)
            {
                // Page i has a 40 by 40 black square at x = 20 + 60i, y = 20. For i = 1 it spans x
                // 80 to 120, and the reorder test uses these positions to tell pages apart.
                using (var bmp = new Bitmap(400, 500))
                {
                    using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.White); g.FillRectangle(Brushes.Black, 20 + 60 * i, 20, 40, 40); }
                    bmp.SetResolution(100, 100);
                    pngs[i] = Path.Combine(_dir, "p" + i + ".png");
                    bmp.Save(pngs[i], System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            string tif = Path.Combine(_dir, "doc.tif");
            // TiffEncoder writes every PNG from the image source as one page of a single multipage
            // TIFF.
            using (var fs = File.Create(tif)) new TiffEncoder().Save(fs, new FileSystemImageSource(pngs, true), null);
            return tif;
        }

        /// <summary>A PDF of letter pages, each with its lines of Helvetica text.</summary>
        private string MakePdf(params string[][] pages)
        {
            // The object at list index i becomes PDF object i + 1. Slot 1 (object 2, the page
            // tree) is filled only once the page objects are known, and object 3 is the font that
            // /F1 refers to.
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var kids = new StringBuilder();
            foreach (var lines in pages)
            {
                var content = new StringBuilder("BT /F1 18 Tf 72 700 Td ");
                // Each line is shown and the text position then moves 30 points down. The first
                // baseline is 700 points up from the bottom of the 792-point page.
                foreach (var line in lines) content.Append("(" + line + ") Tj 0 -30 Td ");
                content.Append("ET");
                // /Length is a character count, and that equals the byte count because the file is
                // written as ASCII.
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
                // The content stream was just added, so objects.Count is its object number. For
                // the first page the content is object 4 and this page becomes object 5.
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + objects.Count + " 0 R >>");
                // After the page is added, objects.Count is the page's own object number, which
                // goes into /Kids.
                kids.Append(objects.Count + " 0 R ");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Length + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            // Each offset is taken before its object is appended. Character offsets equal byte
            // offsets in ASCII, which the xref table needs.
            for (int i = 0; i < objects.Count; i++) { offsets.Add(pdf.Length); pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n"); }
            int xref = pdf.Length;
            // Entry 0 is the usual free-list head. Every other entry is a ten-digit offset, so the
            // table has one more row than there are objects.
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            string file = Path.Combine(_dir, "doc.pdf");
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes(pdf.ToString()));
            return file;
        }

        // ---- the viewer as the host holds it, and its parts ----

        private AnnoViewer Show(string file)
        {
            var form = new Form { Width = 900, Height = 700 };
            var viewer = new AnnoViewer { Dock = DockStyle.Fill };
            form.Controls.Add(viewer);
            _forms.Add(form);
            form.Show();
            // Events are pumped after Show so the controls are created and laid out before a file
            // is loaded.
            Application.DoEvents();
            viewer.Image = file;
            Application.DoEvents();
            return viewer;
        }

        private static T Part<T>(AnnoViewer viewer, string name)
        {
            // Reads a private field by name. A renamed field makes GetField return null, and the
            // call then throws NullReferenceException.
            return (T)typeof(AnnoViewer).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewer);
        }

        /// <summary>A toolbar button clicked: its Click, then its toolbar's ItemClicked.</summary>
        private static void Press(AnnoViewer viewer, string name)
        {
            var item = Part<ToolStripItem>(viewer, name);
            item.PerformClick();
            // OnItemClicked is protected, so it is invoked by reflection on the item's owning
            // ToolStrip.
            typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item.Owner, new object[] { new ToolStripItemClickedEventArgs(item) });
            Application.DoEvents();
        }

        private static void Mouse(Control c, string method, Point p)
        {
            var args = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            // Finds the protected handler that takes a MouseEventArgs on the control's runtime
            // type and calls it with a single left click at p.
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null).Invoke(c, new object[] { args });
        }

        /// <summary>A left drag on the control, in its own coordinates.</summary>
        private static void Drag(Control c, Point from, Point to)
        {
            Mouse(c, "OnMouseDown", from);
            // A move to the midpoint comes before the move to the end. For (100, 200) to (300,
            // 150) the midpoint is (200, 175).
            Mouse(c, "OnMouseMove", new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse(c, "OnMouseMove", to);
            Mouse(c, "OnMouseUp", to);
            Application.DoEvents();
        }

        /// <summary>A point of the image (pixels) on the viewer.</summary>
        private static Point At(AnnotateViewer v, float x, float y) { return new Point((int)(x * v.Zoom), (int)(y * v.Zoom)); }

        private static List<AnnotationUI> Annotations(AnnoViewer viewer)
        {
            // Copies the items of the current layer only, so the result depends on which page is
            // shown.
            return new List<AnnotationUI>(Part<AnnotateViewer>(viewer, "ataAnno").Annotations.CurrentLayer.Items);
        }

        // ---- jobs ----

        [Fact]
        public void Open_PdfShowsThumbnailsPagesAndZoom()
        {
            var viewer = Show(MakePdf(new[] { "First page" }, new[] { "Second page" }));
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");

            Assert.Equal(2, viewer.PageCount);
            Assert.Equal(2, Part<ThumbnailView>(viewer, "ataThumbPage").Items.Count);
            viewer.PageNumber = 2;
            Assert.Equal(2, viewer.PageNumber);
            Assert.Equal(2200, anno.Image.Height);                   // 11 inches at the PDF decoder's 200 dpi
            viewer.PageZoom = 2;
            Assert.Equal(10, anno.Zoom, 3);
            // Ctrl is pressed first so that the wheel event after it counts as Ctrl+wheel. A delta
            // of 120 is one standard wheel notch.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(anno, new object[] { new KeyEventArgs(Keys.Control) });
            typeof(Control).GetMethod("OnMouseWheel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(anno, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, 120) });
            Assert.Equal(2.02, viewer.PageZoom, 3);                     // Ctrl+wheel: one step

            // Switching the decoder off and then on twice must leave exactly one
            // AdvancedPdfDecoder registered, and no plain PdfDecoder.
            viewer.UseAdvancedPDFDecoder = false;
            viewer.UseAdvancedPDFDecoder = true;
            viewer.UseAdvancedPDFDecoder = true;
            Assert.Single(RegisteredDecoders.Decoders, d => d is AdvancedPdfDecoder);
            Assert.DoesNotContain(RegisteredDecoders.Decoders, d => d.GetType() == typeof(Atalasoft.Imaging.Codec.Pdf.PdfDecoder));
        }

        [Fact]
        public void TiffAnnotations_AreSavedAsXmpTagsAndLoadBack()
        {
            string tif = MakeTiff(2);
            var viewer = Show(tif);
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");

            Press(viewer, "toolStripRectangle");
            Drag(anno, At(anno, 100, 100), At(anno, 300, 200));
            Part<ToolStripMenuItem>(viewer, "cONFIDENTIALToolStripMenuItem").PerformClick();
            Drag(anno, At(anno, 50, 300), At(anno, 350, 380));
            viewer.PageNumber = 2;
            Press(viewer, "toolStripCallout");
            Drag(anno, At(anno, 60, 60), At(anno, 260, 160));
            // The callout's in-place text box is the annotate viewer's first child control. The
            // click near the corner of the 400 by 500 page that follows lies away from the
            // callout.
            var editor = (TextBox)anno.Controls[0];
            editor.Text = "Call me";
            Mouse(anno, "OnMouseDown", At(anno, 390, 490));
            Mouse(anno, "OnMouseUp", At(anno, 390, 490));
            viewer.Save();

            var again = Show(tif);
            var page1 = Annotations(again);
            // Page 1's annotations come back in the order they were drawn: the rectangle, then the
            // stamp.
            Assert.Equal(new[] { "RectangleAnnotation", "RubberStampAnnotation" }, page1.ConvertAll(a => a.GetType().Name).ToArray());
            Assert.Equal("CONFIDENTIAL", ((RubberStampAnnotation)page1[1]).Text);
            // The rectangle was drawn from image x 100 to 300, so its X is 100 and its width 200,
            // within 2 pixels.
            Assert.InRange(page1[0].Bounds.X, 98, 102);
            Assert.InRange(page1[0].Bounds.Width, 198, 202);
            again.PageNumber = 2;
            var page2 = Annotations(again);
            Assert.Equal("Call me", Assert.IsType<CalloutAnnotation>(Assert.Single(page2)).Text);
            // XmpParser reads the XMP packet of page index 1, the second page, where the callout
            // was drawn.
            using (var fs = File.OpenRead(tif))
                Assert.Contains("CalloutAnnotation", Encoding.UTF8.GetString(new Atalasoft.Imaging.Metadata.XmpParser().BytesFromImage(fs, 1)));
        }

        [Fact]
        public void TiffAnnotations_MovedAndRemovedAreSavedSo()
        {
            string tif = MakeTiff(1);
            var viewer = Show(tif);
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");
            Press(viewer, "toolStripRectangle");
            Drag(anno, At(anno, 100, 100), At(anno, 200, 200));
            Press(viewer, "toolStripEllipse");
            Drag(anno, At(anno, 100, 300), At(anno, 200, 400));

            // Grabbing inside the rectangle moves it, so (100, 100) becomes (200, 120), and that
            // is checked to within 4 pixels below.
            Drag(anno, At(anno, 150, 150), At(anno, 250, 170));        // the rectangle, by 100, 20
            // A drag that ends where it starts acts as a click, which selects only the ellipse for
            // the remove button.
            Drag(anno, At(anno, 150, 350), At(anno, 150, 350));        // selects the ellipse alone
            Press(viewer, "toolStripRemove");
            viewer.Save();

            var kept = Assert.Single(Annotations(Show(tif)));
            Assert.IsType<RectangleAnnotation>(kept);
            Assert.InRange(kept.Bounds.X, 196, 204);
            Assert.InRange(kept.Bounds.Y, 116, 124);
        }

        [Fact]
        public void Zone_DraggedUpRightHasItsCornerAndSize()
        {
            var viewer = Show(MakeTiff(1));
            Drag(Part<AnnotateViewer>(viewer, "ataAnno"), new Point(100, 200), new Point(300, 150));
            // The zone's corner is taken at the smaller x and y, here 100 and 150, with width 300
            // − 100 = 200 and height 200 − 150 = 50.
            Assert.Equal(new[] { 100, 150, 200, 50 }, new[] { viewer.ZoneX, viewer.ZoneY, viewer.ZoneW, viewer.ZoneH });
        }

        [Fact]
        public void PdfAnnotations_AreSavedIntoThePdfAndLoadBack()
        {
            // The page is rendered at 200 dpi. The text starts at 72 pt, which is 200 pixels, and
            // the first baseline sits 92 pt from the top, about 256 pixels, so the drag from y 250
            // to 290 covers the first line. The second line, at about 339 pixels, is covered by
            // the underline drag.
            string pdf = MakePdf(new[] { "Invoice 1001", "Total 250.00" }, new[] { "Page two" });
            var viewer = Show(pdf);
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");
            var h = anno.Image.Height;

            Part<ToolStripMenuItem>(viewer, "PDFHighlightToolStripMenuItem").PerformClick();
            Drag(anno, At(anno, 190, 250), At(anno, 600, 290));
            Press(viewer, "toolStripPdfLine");
            Drag(anno, At(anno, 190, 400), At(anno, 600, 400));
            Part<ToolStripMenuItem>(viewer, "PDFUnderlineToolStripMenuItem").PerformClick();
            Drag(anno, At(anno, 190, 310), At(anno, 600, 340));
            Press(viewer, "toolStripPdfMarkup");                        // the last markup type again
            Drag(anno, At(anno, 190, 450), At(anno, 600, 480));
            viewer.Save();

            // PdfPig reads the saved file on its own and numbers pages from 1. The four annotation
            // types expected there include the repeated Underline.
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                Assert.Equal(2, doc.NumberOfPages);
                var types = new List<string>();
                foreach (var a in doc.GetPage(1).ExperimentalAccess.GetAnnotations()) types.Add(a.Type.ToString());
                Assert.Equal(new[] { "Highlight", "Line", "Underline", "Underline" }, types.ToArray());
                Assert.Contains("Invoice 1001", doc.GetPage(1).Text);
            }
            var again = Annotations(Show(pdf));
            Assert.Equal(4, again.Count);
            Assert.Equal(PdfMarkupType.Highlight, Assert.IsType<PdfMarkupAnnotation>(again[0]).MarkupType);
            Assert.IsType<PdfLineAnnotation>(again[1]);
            // The highlight was drawn from x 190 and must come back within 2 pixels of it.
            Assert.InRange(again[0].Bounds.X, 188, 192);
        }

        [Fact]
        public void Burn_PutsTheAnnotationsIntoThePageImage()
        {
            string tif = MakeTiff(2);
            var viewer = Show(tif);
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");
            Press(viewer, "toolStripRedaction");
            Drag(anno, At(anno, 200, 200), At(anno, 300, 300));

            viewer.BurnAnnotations();
            var thumbs = Part<ThumbnailView>(viewer, "ataThumbPage");
            // The click lands in the second thumbnail, one thumbnail height and 20 pixels down, so
            // the page changes before the file is checked. The test expects the burned redaction
            // in the file with no annotation left.
            Mouse(thumbs, "OnMouseDown", new Point(20, thumbs.ThumbnailSize.Height + 20));
            Mouse(thumbs, "OnMouseUp", new Point(20, thumbs.ThumbnailSize.Height + 20));

            using (var page = new AtalaImage(tif, 0, null))
            {
                // The redaction covered pixels 200 to 300, so 250 is inside it and 350 is outside
                // it.
                Assert.Equal(Color.Black.ToArgb(), page.GetPixelColor(250, 250).ToArgb());
                Assert.Equal(Color.White.ToArgb(), page.GetPixelColor(350, 350).ToArgb());
            }
            Assert.Empty(Annotations(Show(tif)));
        }

        [Fact]
        public void DraggingAThumbnail_MovesThePageWithItsAnnotations()
        {
            string tif = MakeTiff(3);
            var viewer = Show(tif);
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");
            Press(viewer, "toolStripRectangle");
            Drag(anno, At(anno, 100, 100), At(anno, 200, 200));
            viewer.Save();

            var thumbs = Part<ThumbnailView>(viewer, "ataThumbPage");
            int pitch = thumbs.ThumbnailSize.Height + 8;
            Drag(thumbs, new Point(20, 20), new Point(20, 3 * pitch + 2));   // page 1 below page 3

            // After the move the pages hold old pages 2, 3 and 1. Old page k has its square at x
            // 20 + 60k, so 30 + 60k falls inside it.
            for (int i = 0; i < 3; i++)
                using (var page = new AtalaImage(tif, i, null))
                    Assert.Equal(Color.Black.ToArgb(), page.GetPixelColor(30 + 60 * new[] { 1, 2, 0 }[i], 30).ToArgb());
            var again = Show(tif);
            // The rectangle drawn on old page 1 must leave page 1 and travel with that page to
            // position 3.
            Assert.Empty(Annotations(again));
            var form = new Form { Width = 900, Height = 700 };
            var later = new AnnoViewer { Dock = DockStyle.Fill };
            form.Controls.Add(later);
            _forms.Add(form);
            form.Show();
            // A second viewer loads the file with thumbnails hidden and shows them afterwards. Its
            // page 1 must also come back without annotations.
            later.ShowThumbs = false;                                   // thumbnails shown after the file
            later.Image = tif;
            later.ShowThumbs = true;
            Assert.Empty(Annotations(later));
            again.PageNumber = 3;
            Assert.IsType<RectangleAnnotation>(Assert.Single(Annotations(again)));
        }

        [Fact]
        public void PrintFile_SendsEveryPageToThePrinter()
        {
            // run.sh's file printer (006_SimpleFileEditorClient/example/file-printer.sh) writes each job where its device says
            if (Environment.GetEnvironmentVariable("CUPS_SERVER") == null) Environment.SetEnvironmentVariable("CUPS_SERVER", "127.0.0.1:6631");
            var lpstat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("lpstat", "-v FilePrinter") { UseShellExecute = false, RedirectStandardOutput = true });
            string device = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            // lpstat -v prints the queue's device URI. The path after "tofile:" is where the
            // printed job is written.
            var file = new FileInfo(device.Substring(device.IndexOf("tofile:") + 7).Trim());
            var viewer = Show(MakeTiff(2));
            var before = DateTime.UtcNow;

            viewer.PrintFile();

            // Polls up to 100 times, 100 ms apart, for roughly ten seconds. A file counts only if
            // it was written no more than one second before printing began.
            for (int i = 0; i < 100 && !(file.Exists && file.LastWriteTimeUtc >= before.AddSeconds(-1)); i++) { System.Threading.Thread.Sleep(100); file.Refresh(); }
            Assert.True(file.Exists && file.LastWriteTimeUtc >= before.AddSeconds(-1), "nothing printed to " + file.FullName);
            // "%%Pages:" is the PostScript page-count comment, so this checks that both TIFF pages
            // were printed.
            Assert.Contains("%%Pages: 2", File.ReadAllText(file.FullName));
        }

        [Fact]
        public void Zone_IsMeasuredFromTheUpperLeftCornerWhicheverWayItIsDrawn()
        {
            var viewer = Show(MakeTiff(1));
            var anno = Part<AnnotateViewer>(viewer, "ataAnno");
            Drag(anno, new Point(300, 250), new Point(100, 150));
            // Dragging from the lower right to the upper left gives the same corner and size as
            // the reverse drag checked after it.
            Assert.Equal(new[] { 100, 150, 200, 100 }, new[] { viewer.ZoneX, viewer.ZoneY, viewer.ZoneW, viewer.ZoneH });
            Drag(anno, new Point(100, 150), new Point(300, 250));
            Assert.Equal(new[] { 100, 150, 200, 100 }, new[] { viewer.ZoneX, viewer.ZoneY, viewer.ZoneW, viewer.ZoneH });
        }

        [Fact]
        public void Redaction_RemovesTheMatchedWordsAndBlacksOutZones()
        {
            string pdf = MakePdf(new[] { "Account 12345678 closed", "Name Alice" }, new[] { "Account 87654321 open" }, new[] { "Name Bob" });

            // Eight-digit numbers appear only on pages 0 and 1 (zero-based), so the third page
            // yields no area.
            var areas = PdfRedactor.FindMatches(pdf, new List<Regex> { new Regex(@"\d{8}") });
            Assert.Equal(new[] { 0, 1 }, areas.ConvertAll(a => a.Page).ToArray());
            Assert.Equal(2, PdfRedactor.Apply(pdf, areas));

            using (var doc = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                Assert.DoesNotContain("12345678", doc.GetPage(1).Text);
                Assert.DoesNotContain("87654321", doc.GetPage(2).Text);
                // The page without a match must keep its text unchanged.
                Assert.Equal("Name Bob", doc.GetPage(3).Text);
            }
            // a zone in pixels at 200 dpi: one inch square, an inch from the corner
            Assert.Equal(1, PdfRedactor.Apply(pdf, new List<PdfRedactor.Area> { PdfRedactor.ZoneArea(0, 200, 200, 400, 400, 200) }));
            using (var fs = File.OpenRead(pdf))
            using (var page = new Atalasoft.Imaging.Codec.Pdf.PdfDecoder { Resolution = 72 }.Read(fs, 0, null))
            {
                // The PDF is rendered at 72 dpi, so the zone from 200 to 400 pixels at 200 dpi
                // spans 72 to 144 here, and 108 is its centre. The point (300, 400) lies outside
                // both the zone and the text.
                Assert.Equal(Color.Black.ToArgb(), page.GetPixelColor(108, 108).ToArgb());
                Assert.True(page.GetPixelColor(300, 400).GetBrightness() > 0.95f);
            }
        }
    }
}

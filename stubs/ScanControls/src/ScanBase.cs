// Stand-in for the scanner device and its drivers (Simple.ScanControls). The device is a feeder
// folder: SCANCONTROLS_FEEDER (default %TEMP%\ScanControls) holds one subfolder per scanner
// source, and each image file in a source is one sheet of paper, fed in name order and moved to
// the source's "tray" subfolder once scanned. The chosen source and the resolution are kept in
// HKCU\Software\ScanControls\<driver>. A PDF or TIFF file takes many pages (BitMiracle.LibTiff.NET writes
// the TIFF, since libgdiplus cannot add frames), other image files one.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Simple.Settings;

namespace Simple.ScanControls
{
    public abstract class ScanBase : IDisposable
    {
        private const int PageMilliseconds = 300;
        private static readonly string[] PageTypes = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        private readonly UserSettings _settings;
        private Thread _scanThread;
        private volatile bool _closing;
        private int _generation;
        private EventHandler _pageScanned, _scanFinished, _scanStopped, _settingsChanged, _scanError, _sourceSelected;

        protected ScanBase(object owner, UserSettings settings)
        {
            _settings = settings;
        }

        protected abstract string DriverName { get; }

        public string LogFile { get; set; } = string.Empty;
        public bool ShowSettings { get; set; }
        public bool ScanFinished { get; private set; }
        public string ScanFilePath { get; private set; } = string.Empty;

        public void Initialize(object owner, EventHandler pageScanned, EventHandler scanFinished, EventHandler scanStopped,
            EventHandler settingsChanged, EventHandler scanError, EventHandler sourceSelected)
        {
            _pageScanned = pageScanned;
            _scanFinished = scanFinished;
            _scanStopped = scanStopped;
            _settingsChanged = settingsChanged;
            _scanError = scanError;
            _sourceSelected = sourceSelected;
        }

        /// <summary>
        /// Scans every sheet in the feeder, one numbered file per page (batch - 0001.tif, ...), on
        /// the scan thread. The stop file lies beside the pages while the batch runs; when it is
        /// removed the batch stops. With continueBatch the numbers go on after the last file.
        /// </summary>
        public void ScanBatch(string file, int numberLength, string separator, bool continueBatch)
        {
            ScanCloseThread();
            Begin(file);
            try
            {
                if (ShowSettings && !ScanShowSettings())
                {
                    End(_scanStopped);
                    return;
                }
                var stopFile = Path.Combine(Path.GetDirectoryName(file), _settings?.ConfigFile.Job.Batch.StopFile ?? "STOPFILE.txt");
                File.WriteAllText(stopFile, string.Empty);
                var number = continueBatch ? LastNumber(file, separator) : 0;
                _closing = false;
                _scanThread = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            Thread.Sleep(PageMilliseconds);
                            if (_closing) { return; }
                            if (!File.Exists(stopFile))
                            {
                                Log("Stop file removed: batch stopped");
                                End(_scanStopped);
                                return;
                            }
                            using (var page = NextPage())
                            {
                                if (page == null)
                                {
                                    End(_scanFinished);
                                    return;
                                }
                                number++;
                                var pageFile = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + separator + number.ToString().PadLeft(numberLength, '0') + Path.GetExtension(file));
                                WritePages(pageFile, new List<Bitmap> { page }, -1, false);
                                ScanFilePath = pageFile;
                                Raise(_pageScanned);
                            }
                        }
                    }
                    catch (Exception ex) { Fail(ex); }
                })
                { IsBackground = true, Name = DriverName + " scan" };
                _scanThread.Start();
            }
            catch (Exception ex) { Fail(ex); }
        }

        /// <summary>
        /// Scans the feeder into one file: every sheet into a PDF or TIFF, the first sheet into another image file.
        /// </summary>
        public void ScanFile(string file)
        {
            Begin(file);
            try
            {
                var pages = new List<Bitmap>();
                for (var page = NextPage(); page != null; page = IsPdf(file) || IsTiff(file) ? NextPage() : null) { pages.Add(page); }
                if (pages.Count == 0) { throw new InvalidOperationException("No paper in the feeder."); }
                WritePages(file, pages, -1, false);
                pages.ForEach(p => p.Dispose());
                End(_scanFinished);
            }
            catch (Exception ex) { Fail(ex); }
        }

        /// <summary>Scans one sheet and inserts it before the given page (1 is the first).</summary>
        public void ScanInsert(string file, int page)
        {
            ScanOnePage(file, page, false);
        }

        /// <summary>Scans one sheet in place of the given page (1 is the first).</summary>
        public void ReScan(string file, int page)
        {
            ScanOnePage(file, page, true);
        }

        /// <summary>Lets the user choose the source among the feeder's subfolders.</summary>
        public void ScanSelect()
        {
            try
            {
                var sources = Sources();
                using (var dialog = new Form { Name = "SelectSourceDialog", Text = "Select Source", ClientSize = new Size(260, 200), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, TopMost = true })
                {
                    var list = new ListBox { Name = "Sources", Location = new Point(10, 10), Size = new Size(240, 140) };
                    list.Items.AddRange(sources.Select(Path.GetFileName).ToArray());
                    list.SelectedItem = Path.GetFileName(CurrentSource());
                    Buttons(dialog, 160);
                    dialog.Controls.Add(list);
                    if (dialog.ShowDialog() != DialogResult.OK || list.SelectedItem == null) { return; }
                    Store("Source", list.SelectedItem.ToString());
                    Log("Source selected: " + list.SelectedItem);
                }
                _sourceSelected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex) { Fail(ex); }
        }

        /// <summary>Shows the scanner's settings; true when the user accepted them.</summary>
        public bool ScanShowSettings()
        {
            using (var dialog = new Form { Name = "ScanSettingsDialog", Text = DriverName + " Settings", ClientSize = new Size(260, 90), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, TopMost = true })
            {
                dialog.Controls.Add(new Label { Text = "Resolution (dpi)", Location = new Point(10, 14), AutoSize = true });
                var resolution = new NumericUpDown { Name = "Resolution", Location = new Point(130, 10), Minimum = 75, Maximum = 1200, Value = Resolution };
                dialog.Controls.Add(resolution);
                Buttons(dialog, 50);
                if (dialog.ShowDialog() != DialogResult.OK) { return false; }
                Store("Resolution", ((int)resolution.Value).ToString());
                Log("Resolution set to " + resolution.Value);
            }
            _settingsChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Shows the settings on a thread of their own, so the caller's window stays live.</summary>
        public void ScanShowSettingsThread()
        {
            var thread = new Thread(() => ScanShowSettings()) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Ends the batch thread without raising an event.</summary>
        public void ScanCloseThread()
        {
            _closing = true;
            _generation++;
            if (_scanThread != null && _scanThread != Thread.CurrentThread) { _scanThread.Join(); }
            _scanThread = null;
        }

        public void Dispose()
        {
            ScanCloseThread();
        }

        private void ScanOnePage(string file, int page, bool replace)
        {
            Begin(file);
            try
            {
                using (var sheet = NextPage())
                {
                    if (sheet == null) { throw new InvalidOperationException("No paper in the feeder."); }
                    WritePages(file, new List<Bitmap> { sheet }, Math.Max(page, 1) - 1, replace);
                }
                End(_scanFinished);
            }
            catch (Exception ex) { Fail(ex); }
        }

        private void Begin(string file)
        {
            ScanFinished = false;
            ScanFilePath = file;
        }

        private void End(EventHandler handler)
        {
            ScanFinished = true;
            Raise(handler);
        }

        private void Fail(Exception ex)
        {
            Log("Error: " + ex.Message);
            End(_scanError);
        }

        /// <summary>
        /// A handler on a window reaches it through the window's message loop; none arrive after
        /// ScanCloseThread.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler == null) { return; }
            var generation = _generation;
            Action raise = () => { if (generation == _generation) { handler(this, EventArgs.Empty); } };
            if (!(handler.Target is ISynchronizeInvoke window)) { raise(); return; }
            try { window.BeginInvoke(raise, null); }
            catch (InvalidOperationException) { }
        }

        private void Log(string message)
        {
            if (string.IsNullOrEmpty(LogFile)) { return; }
            try { File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " " + DriverName + " " + message + Environment.NewLine); }
            catch (IOException) { }
        }

        private static bool IsPdf(string file)
        {
            return string.Equals(Path.GetExtension(file), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        private static int LastNumber(string file, string separator)
        {
            var prefix = Path.GetFileNameWithoutExtension(file) + separator;
            var folder = Path.GetDirectoryName(file);
            if (!Directory.Exists(folder)) { return 0; }
            return Directory.GetFiles(folder, prefix + "*" + Path.GetExtension(file))
                .Select(f => Path.GetFileNameWithoutExtension(f).Substring(prefix.Length))
                .Select(n => int.TryParse(n, out var i) ? i : 0)
                .DefaultIfEmpty(0).Max();
        }

        private string FeederRoot
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("SCANCONTROLS_FEEDER");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "ScanControls") : root;
            }
        }

        private List<string> Sources()
        {
            if (!Directory.Exists(FeederRoot)) { return new List<string>(); }
            return Directory.GetDirectories(FeederRoot).OrderBy(d => d, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private string CurrentSource()
        {
            var sources = Sources();
            var chosen = Stored("Source");
            return sources.FirstOrDefault(s => string.Equals(Path.GetFileName(s), chosen, StringComparison.OrdinalIgnoreCase)) ?? sources.FirstOrDefault();
        }

        private int Resolution
        {
            get { return int.TryParse(Stored("Resolution"), out var dpi) && dpi >= 75 && dpi <= 1200 ? dpi : 200; }
        }

        /// <summary>The next sheet in the feeder at the set resolution, or null when it is empty.</summary>
        private Bitmap NextPage()
        {
            var source = CurrentSource();
            if (source == null) { throw new InvalidOperationException("No scanner found in " + FeederRoot + "."); }
            var sheet = Directory.GetFiles(source).Where(f => PageTypes.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).FirstOrDefault();
            if (sheet == null) { return null; }
            Bitmap page;
            using (var image = Image.FromFile(sheet)) { page = new Bitmap(image); }
            page.SetResolution(Resolution, Resolution);
            var tray = Directory.CreateDirectory(Path.Combine(source, "tray")).FullName;
            var traySheet = Path.Combine(tray, Path.GetFileName(sheet));
            if (File.Exists(traySheet)) { File.Delete(traySheet); }
            File.Move(sheet, traySheet);
            Log("Scanned " + Path.GetFileName(sheet));
            return page;
        }

        /// <summary>
        /// Writes the pages into the file: a PDF or TIFF takes them at index (-1 appends; with replace
        /// the page at index gives way), another image file holds one page.
        /// </summary>
        private static void WritePages(string file, List<Bitmap> pages, int index, bool replace)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            if (IsTiff(file))
            {
                var all = index >= 0 && File.Exists(file) ? TiffPages(file) : new List<Bitmap>();
                var kept = all.ToList();
                if (replace)
                {
                    if (index >= all.Count) { throw new ArgumentOutOfRangeException(nameof(index), "Page " + (index + 1) + " is not in " + Path.GetFileName(file) + "."); }
                    all.RemoveAt(index);
                }
                all.InsertRange(index < 0 ? all.Count : Math.Min(index, all.Count), pages);
                WriteTiff(file, all);
                kept.ForEach(p => p.Dispose());
                return;
            }
            if (!IsPdf(file))
            {
                if (pages.Count != 1 || (index > 0 || (index == 0 && !replace && File.Exists(file))))
                { throw new NotSupportedException("A " + Path.GetExtension(file) + " file holds one page."); }
                pages[0].Save(file, ImageType(file));
                return;
            }
            var exists = index >= 0 && File.Exists(file);
            using (var doc = exists ? PdfReader.Open(file, PdfDocumentOpenMode.Modify) : new PdfDocument())
            {
                if (replace)
                {
                    if (index >= doc.PageCount) { throw new ArgumentOutOfRangeException(nameof(index), "Page " + (index + 1) + " is not in " + Path.GetFileName(file) + "."); }
                    doc.Pages.RemoveAt(index);
                }
                var at = index < 0 ? doc.PageCount : Math.Min(index, doc.PageCount);
                foreach (var bitmap in pages)
                {
                    var pdfPage = doc.InsertPage(at++);
                    pdfPage.Width = XUnit.FromPoint(bitmap.Width * 72.0 / bitmap.HorizontalResolution);
                    pdfPage.Height = XUnit.FromPoint(bitmap.Height * 72.0 / bitmap.VerticalResolution);
                    using (var png = new MemoryStream())
                    {
                        bitmap.Save(png, ImageFormat.Png);
                        png.Position = 0;
                        using (var gfx = XGraphics.FromPdfPage(pdfPage))
                        using (var image = XImage.FromStream(png))
                        { gfx.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point); }
                    }
                }
                doc.Save(file);
            }
        }

        private static bool IsTiff(string file)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".tif" || ext == ".tiff";
        }

        private static List<Bitmap> TiffPages(string file)
        {
            var pages = new List<Bitmap>();
            using (var tiff = Image.FromFile(file))
            {
                for (var i = 0; i < tiff.GetFrameCount(FrameDimension.Page); i++)
                {
                    tiff.SelectActiveFrame(FrameDimension.Page, i);
                    var page = new Bitmap(tiff);
                    page.SetResolution(tiff.HorizontalResolution, tiff.VerticalResolution);
                    pages.Add(page);
                }
            }
            return pages;
        }

        /// <summary>Writes the pages as one colour TIFF, a page each, LZW compressed.</summary>
        private static void WriteTiff(string file, List<Bitmap> pages)
        {
            using (var tif = Tiff.Open(file, "w"))
            {
                for (var i = 0; i < pages.Count; i++)
                {
                    var page = pages[i];
                    tif.SetField(TiffTag.IMAGEWIDTH, page.Width);
                    tif.SetField(TiffTag.IMAGELENGTH, page.Height);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tif.SetField(TiffTag.COMPRESSION, Compression.LZW);
                    tif.SetField(TiffTag.ROWSPERSTRIP, page.Height);
                    tif.SetField(TiffTag.XRESOLUTION, page.HorizontalResolution);
                    tif.SetField(TiffTag.YRESOLUTION, page.VerticalResolution);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tif.SetField(TiffTag.PAGENUMBER, i, pages.Count);
                    var data = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    var row = new byte[page.Width * 3];
                    for (var y = 0; y < page.Height; y++)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                        for (var x = 0; x < row.Length; x += 3) { var b = row[x]; row[x] = row[x + 2]; row[x + 2] = b; }
                        tif.WriteScanline(row, y);
                    }
                    page.UnlockBits(data);
                    tif.WriteDirectory();
                }
            }
        }

        private static ImageFormat ImageType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return ImageFormat.Png;
                case ".jpg":
                case ".jpeg": return ImageFormat.Jpeg;
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                default: return ImageFormat.Tiff;
            }
        }

        private static void Buttons(Form dialog, int top)
        {
            var ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(90, top) };
            var cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, top) };
            dialog.Controls.Add(ok);
            dialog.Controls.Add(cancel);
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
        }

        private string Stored(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\ScanControls\" + DriverName))
            { return key?.GetValue(name)?.ToString() ?? string.Empty; }
        }

        private void Store(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ScanControls\" + DriverName))
            { key.SetValue(name, value); }
        }
    }
}

// Stands in for the product's image-file library (Simple.ImageEdit.FileClient), not in the repo:
// the worker the COM FileClient hands its file operations to. Naming, resolution, compression and
// the processing log come from FileBase. TIFF and image pages go through the imaging toolkit's codecs,
// PDF pages through its PDF document (pages are carried over as they are, not redrawn); images go into
// PDFs and PDFs into images through its PDF encoder and decoder (a protected PDF opens with PdfPassword in all of them). Page
// numbers are 1-based. Words and their bounds on a page, and the page turned upright, come from the OCR
// engine reached through the toolkit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Pdf;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.ImageProcessing.Document;
using Atalasoft.PdfDoc;
using Simple.FileFunctions;

namespace Simple.ImageEdit
{
    public partial class FileClient : FileBase
    {
        private const string ImageTypes = "jpg,jp2,jpe,gif,png,bmp,tif,ico,wbmp,tla,pcd,pcx,tga,heif,heic,emf,raw,raf,dcm,cr2,nef,arw";

        /// <summary>When set, text is not extracted from PDFs as pages are opened.</summary>
        public bool DisableExtract { get; set; }
        public bool UseAdvancedPDFDecoder { get; set; }
        public string PdfPassword { get; set; } = string.Empty;

        public void SetLicenseKeys() { AtalasoftLicensing.Ensure(); }

        /// <summary>Asks for a password in a small window that hides what is typed; the text given, or an empty string when cancelled.</summary>
        public string PasswordBox(string prompt, string defaultValue)
        {
            using (var form = new System.Windows.Forms.Form { Text = "Password", FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen, ClientSize = new Size(320, 105) })
            {
                var box = new System.Windows.Forms.TextBox { Text = defaultValue ?? string.Empty, UseSystemPasswordChar = true, Left = 10, Top = 40, Width = 300 };
                var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = System.Windows.Forms.DialogResult.OK, Left = 150, Top = 72 };
                var cancel = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = System.Windows.Forms.DialogResult.Cancel, Left = 235, Top = 72 };
                form.Controls.AddRange(new System.Windows.Forms.Control[] { new System.Windows.Forms.Label { Text = prompt, Left = 10, Top = 10, Width = 300, Height = 25 }, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? box.Text : string.Empty;
            }
        }

        #region Pages

        /// <summary>An error ends the operation: it becomes StatusMessage and LastException and is logged.</summary>
        private void HandleErr(Exception ex)
        {
            StatusMessage = ex.Message;
            LastException = ex;
            Diag.Error(ex.Message, ex);
        }

        /// <summary>FileBase's source and destination rules; a file that breaks them ends the operation.</summary>
        private void RequireSourceDest(IEnumerable<string> sources, string dest, bool multiPageDest = false)
        {
            if (!CheckSourceDest(sources.ToArray(), dest, multiPageDest)) { throw LastException; }
        }

        private static bool IsPdf(string file) { return FileTypes.IsInType(file, "pdf"); }

        private static bool IsText(string file) { return FileTypes.IsInType(file, "txt"); }

        private int Count(string file)
        {
            if (IsPdf(file))
            {
                var doc = new PdfDocument(file, PdfPassword);
                try { return doc.Pages.Count; }
                finally { doc.Close(); }
            }
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return RegisteredDecoders.GetImageInfo(fs).FrameCount;
            }
        }

        /// <summary>Every page of the files, in order (frames are 0-based).</summary>
        private List<FileFramePair> AllPages(params string[] files)
        {
            var pages = new List<FileFramePair>();
            foreach (var file in files)
            {
                var count = Count(file);
                for (int i = 0; i < count; i++) { pages.Add(new FileFramePair(file, i)); }
            }
            return pages;
        }

        /// <summary>The frame of a 1-based page number, checked against the file's pages.</summary>
        internal FileFramePair Page(string file, int pageNumber)
        {
            var count = Count(file);
            if (pageNumber < 1 || pageNumber > count) { throw new ArgumentOutOfRangeException("PageNumber", "Page " + pageNumber + " is not in " + file + " (" + count + " pages)"); }
            return new FileFramePair(file, pageNumber - 1);
        }

        /// <summary>A page as an image; PDF pages are drawn at the PDF resolution.</summary>
        internal AtalaImage ReadImage(string file, int frame, int resolution = 0)
        {
            if (IsPdf(file))
            {
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return new AdvancedPdfDecoder { Resolution = resolution > 0 ? resolution : PDFXResolution, Password = PdfPassword }.Read(fs, frame, null);
                }
            }
            return new AtalaImage(file, frame, null);
        }

        /// <summary>The colour change chosen with SetColorConvertOption.</summary>
        private AtalaImage Converted(AtalaImage image)
        {
            PixelFormat format;
            switch (ColorConvert)
            {
                case ConvertOption.BlackAndWhite: format = PixelFormat.Pixel1bppIndexed; break;
                case ConvertOption.Grayscale: format = PixelFormat.Pixel8bppGrayscale; break;
                case ConvertOption.Color: format = PixelFormat.Pixel24bppBgr; break;
                default: return image;
            }
            if (image.PixelFormat == format) { return image; }
            var result = format == PixelFormat.Pixel1bppIndexed
                ? new BinarizeCommand().Apply(image.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale)).Image
                : image.GetChangedPixelFormat(format);
            image.Dispose();
            return result;
        }

        /// <summary>
        /// Writes the pages to DestFile, whose type decides the format: a PDF takes PDF pages as they are and
        /// images as new pages; a TIFF takes every page as an image; other image types take the first page.
        /// The file is written beside DestFile first, so DestFile may be one of the sources (or, with over, was read):
        /// a protected PDF written over itself stays protected as it was.
        /// </summary>
        private void WritePages(IList<FileFramePair> pages, string DestFile, Func<AtalaImage, AtalaImage> change = null, bool over = false)
        {
            if (pages.Count == 0) { throw new Exception("No pages to write to " + DestFile); }
            var folder = Path.GetDirectoryName(Path.GetFullPath(DestFile));
            if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }
            var temp = Path.Combine(folder, "~" + Guid.NewGuid().ToString("N") + Path.GetExtension(DestFile));
            try
            {
                over = over || pages.Any(p => string.Equals(p.FileName, DestFile, StringComparison.OrdinalIgnoreCase));
                if (IsPdf(DestFile)) { WritePdf(pages, temp, change, over ? DestFile : null); }
                else
                {
                    var images = new List<AtalaImage>();
                    try
                    {
                        var multi = FileTypes.IsInType(DestFile, "tif");
                        foreach (var page in multi ? pages : pages.Take(1))
                        {
                            var image = Converted(ReadImage(page.FileName, page.Frame));
                            images.Add(change == null ? image : change(image));
                        }
                        using (var fs = new FileStream(temp, FileMode.Create, FileAccess.Write))
                        {
                            if (multi) { TiffEncoderFor().Save(fs, new PageSource(images), null); }
                            else { GetImageEncoder(DestFile).Save(fs, images[0], null); }
                        }
                    }
                    finally { foreach (var image in images) { image.Dispose(); } }
                }
                Files.Move(temp, DestFile, true, false, false);
            }
            finally { if (File.Exists(temp)) { File.Delete(temp); } }
        }

        private void WritePdf(IList<FileFramePair> pages, string dest, Func<AtalaImage, AtalaImage> change, string protectedLike)
        {
            var opened = new Dictionary<string, PdfDocument>(StringComparer.OrdinalIgnoreCase);
            var temps = new List<string>();
            var output = new PdfDocument();
            try
            {
                foreach (var page in pages)
                {
                    // An image page, or a PDF page the change gives a new image, becomes a PDF of its own first, whose page is then taken over.
                    var single = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
                    var redrawn = !IsPdf(page.FileName);
                    if (redrawn || change != null)
                    {
                        using (var image = Converted(ReadImage(page.FileName, page.Frame)))
                        {
                            var changed = change == null ? image : change(image);
                            redrawn = redrawn || !ReferenceEquals(changed, image);
                            if (redrawn) { temps.Add(single); using (var fs = new FileStream(single, FileMode.Create, FileAccess.Write)) { PdfEncoderFor().Save(fs, changed, null); } }
                            if (!ReferenceEquals(changed, image)) { changed.Dispose(); }
                        }
                    }
                    if (!redrawn)
                    {
                        // A PDF page the change leaves alone is carried over as it is.
                        if (!opened.ContainsKey(page.FileName)) { opened[page.FileName] = new PdfDocument(page.FileName, PdfPassword); }
                        output.Pages.Add(opened[page.FileName].Pages[page.Frame]);
                        continue;
                    }
                    opened[single] = new PdfDocument(single);
                    output.Pages.Add(opened[single].Pages[0]);
                }
                if (protectedLike != null)
                {
                    if (!opened.ContainsKey(protectedLike)) { opened[protectedLike] = new PdfDocument(protectedLike, PdfPassword); }
                    output.ProtectLike(opened[protectedLike]);
                }
                output.Save(dest);
            }
            finally
            {
                output.Close();
                foreach (var doc in opened.Values) { doc.Close(); }
                foreach (var temp in temps) { File.Delete(temp); }
            }
        }

        private TiffEncoder TiffEncoderFor()
        {
            var encoder = new TiffEncoder();
            encoder.SetEncoderCompression += (s, e) =>
            {
                var bilevel = e.Image.PixelFormat == PixelFormat.Pixel1bppIndexed;
                TiffCompression compression;
                switch (bilevel ? BWCompression : ColorCompression)
                {
                    case CompressionType.None: compression = TiffCompression.NoCompression; break;
                    case CompressionType.Group4: compression = bilevel ? TiffCompression.ItuG4Fax : TiffCompression.Lzw; break;
                    case CompressionType.JPEG:
                    case CompressionType.JPEG7:
                    case CompressionType.J2000: compression = bilevel ? TiffCompression.ItuG4Fax : TiffCompression.Jpeg; break;
                    default: compression = TiffCompression.Lzw; break;
                }
                e.Compression = new TiffCodecCompression(compression) { JpegQuality = JpegQuality };
            };
            return encoder;
        }

        private PdfEncoder PdfEncoderFor()
        {
            var encoder = new PdfEncoder { JpegQuality = JpegQuality };
            encoder.SetEncoderCompression += (s, e) =>
            {
                var bilevel = e.Image.PixelFormat == PixelFormat.Pixel1bppIndexed;
                var jpeg = !bilevel && (ColorCompression == CompressionType.JPEG || ColorCompression == CompressionType.JPEG7);
                e.Compression = new PdfCodecCompression(jpeg ? PdfCompressionType.BaselineJpeg : bilevel ? PdfCompressionType.Group4Fax : PdfCompressionType.FlateEncode, JpegQuality);
            };
            return encoder;
        }

        /// <summary>Hands out the images of a list; the list's owner disposes them.</summary>
        private class PageSource : ImageSource
        {
            private readonly IList<AtalaImage> _images;
            private int _next;

            public PageSource(IList<AtalaImage> images)
            {
                _images = images;
                ImmediateUnload = false;
            }

            protected override ImageSourceNode LowLevelAcquireNextImage() { return new ImageSourceNode(_images[_next++], null); }
            protected override bool LowLevelHasMoreImages() { return _next < _images.Count; }
            protected override int LowLevelTotalImages() { return _images.Count; }
            protected override void LowLevelReset() { _next = 0; }
            protected override void LowLevelSkipNextImage() { _next++; }
            protected override void LowLevelDispose() { }
            protected override bool LowLevelFlushOnReset() { return true; }
        }

        /// <summary>The name of the n-th file (1-based) of a series: DestFile with separator and number; without NumberFirstFile the first keeps DestFile's name.</summary>
        private string SeriesFile(string DestFile, int number, string Separator, int NumberLength)
        {
            if (number == 1 && !NumberFirstFile) { return DestFile; }
            var name = Path.GetFileNameWithoutExtension(DestFile) + Separator + number.ToString().PadLeft(NumberLength, '0') + Path.GetExtension(DestFile);
            var dir = Path.GetDirectoryName(DestFile);
            return string.IsNullOrEmpty(dir) ? name : Path.Combine(dir, name);
        }

        private static void AppendText(IEnumerable<string> sources, string DestFile, string separator)
        {
            var text = string.Join(separator, sources.Select(f => File.ReadAllText(f)));
            File.WriteAllText(DestFile, text);
        }

        #endregion

        #region TIFF/PDF file operations

        public int GetPageCount(string SourceFile)
        {
            try { return Count(SourceFile); }
            catch (Exception ex) { HandleErr(ex); return 0; }
        }

        public int GetPageCount(FileStream fs)
        {
            try
            {
                if (new PdfDecoder().IsValidFormat(fs)) { return new AdvancedPdfDecoder { Password = PdfPassword }.GetImageInfo(fs).FrameCount; }
                return RegisteredDecoders.GetImageInfo(fs).FrameCount;
            }
            catch (Exception ex) { HandleErr(ex); return 0; }
        }

        public int GetColorDepth(string SourceFile)
        {
            try { using (var image = ReadImage(SourceFile, 0)) { return image.ColorDepth; } }
            catch (Exception ex) { HandleErr(ex); return 0; }
        }

        /// <summary>The pages of SourceFile are added after those of DestFile; a missing DestFile is made from SourceFile.</summary>
        public bool AppendFiles(string SourceFile, string DestFile)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                var sources = File.Exists(DestFile) ? new[] { DestFile, SourceFile } : new[] { SourceFile };
                if (IsText(DestFile)) { AppendText(sources, DestFile, PageSeparator); }
                else { WritePages(AllPages(sources), DestFile); }
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>All pages of the sources into DestFile (converted to its type). Without Overwrite an existing DestFile keeps its pages and the new ones follow.</summary>
        public bool ExportSelectedFiles(string[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals)
        {
            try
            {
                RequireSourceDest(SourceFiles, DestFile);
                var frames = SourceFiles.Select(f => new FileFramePair(f, -1)).ToArray();
                return ExportSelectedFrames(frames, DestFile, Overwrite, RemoveOriginals);
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>The given frames (0-based; -1 for every frame of the file) into DestFile, as ExportSelectedFiles.</summary>
        public bool ExportSelectedFrames(FileFramePair[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals)
        {
            try
            {
                var sources = SourceFiles.Select(p => p.FileName).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                RequireSourceDest(sources, DestFile);
                var keep = !Overwrite && File.Exists(DestFile) && !sources.Contains(DestFile, StringComparer.OrdinalIgnoreCase);
                if (IsText(DestFile))
                {
                    AppendText((keep ? new[] { DestFile } : new string[0]).Concat(sources), DestFile, PageSeparator);
                }
                else
                {
                    var pages = keep ? AllPages(DestFile) : new List<FileFramePair>();
                    foreach (var pair in SourceFiles)
                    {
                        if (pair.Frame < 0) { pages.AddRange(AllPages(pair.FileName)); }
                        else { pages.Add(pair); }
                    }
                    WritePages(pages, DestFile);
                }
                if (RemoveOriginals)
                {
                    foreach (var file in sources.Where(f => !string.Equals(Path.GetFullPath(f), Path.GetFullPath(DestFile), StringComparison.OrdinalIgnoreCase)))
                    {
                        Files.Delete(file, true, false, 2000);
                    }
                }
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Every page of SourceFile written to DestFile in DestFile's type, with the current compression.</summary>
        public bool ConvertTiffFile(string SourceFile, string DestFile)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                WritePages(AllPages(SourceFile), DestFile);
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Each file is converted to the type beside itself (same name, new extension); the original of another type is removed.</summary>
        public bool ConvertFiles(string[] SourceFiles, string FileType)
        {
            try
            {
                RequireSourceDest(SourceFiles, null);
                foreach (var file in SourceFiles)
                {
                    var dest = file.SetType(FileType);
                    WritePages(AllPages(file), dest);
                    if (!string.Equals(dest, file, StringComparison.OrdinalIgnoreCase)) { Files.Delete(file, true, false, 2000); }
                }
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Each image file becomes a PDF beside itself; with Delete the original goes. Throws on a file that is no image.</summary>
        public void ConvertFilesToPDF(string[] SourceFiles, bool Delete)
        {
            foreach (var file in SourceFiles)
            {
                if (IsPdf(file)) { continue; }
                if (!FileTypes.IsInType(file, ImageTypes)) { throw new NotSupportedException("Cannot convert " + file + " to PDF: not an image"); }
                WritePages(AllPages(file), file.SetType("pdf"));
                if (Delete) { Files.Delete(file, true, false, 2000); }
            }
        }

        /// <summary>
        /// Splits SourceFile into files of FileSize pages each, named after DestFile with Separator and a number of
        /// PageNumberLength digits (DestFile_0001.tif, DestFile_0002.tif...; the first keeps DestFile's name unless
        /// NumberFirstFile). Returns the files made, or null on an error (LastException).
        /// </summary>
        public string[] SplitFile(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4, int FileSize = 1)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                if (FileSize < 1) { FileSize = 1; }
                var pages = AllPages(SourceFile);
                var made = new List<string>();
                for (int first = 0; first < pages.Count; first += FileSize)
                {
                    var piece = SeriesFile(DestFile, made.Count + 1, Separator, PageNumberLength);
                    WritePages(pages.Skip(first).Take(FileSize).ToList(), piece);
                    made.Add(piece);
                }
                return made.ToArray();
            }
            catch (Exception ex) { HandleErr(ex); return null; }
        }

        /// <summary>SplitFile with the client's separator and number length; RemoveSource deletes SourceFile afterwards.</summary>
        public string[] SplitFile(string SourceFile, string DestFile, bool RemoveSource, int FileSize)
        {
            var made = SplitFile(SourceFile, DestFile, FileSeparator, FileNumberLength, FileSize);
            if (made != null && RemoveSource && !made.Contains(SourceFile, StringComparer.OrdinalIgnoreCase)) { Files.Delete(SourceFile, true, false, 2000); }
            return made;
        }

        /// <summary>Pages from PageNumber on move to DestFile; SourceFile keeps the pages before it.</summary>
        public bool SplitFileInTwo(string SourceFile, string DestFile, int PageNumber)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                var pages = AllPages(SourceFile);
                if (PageNumber < 2 || PageNumber > pages.Count) { throw new ArgumentOutOfRangeException("PageNumber", "Cannot split " + SourceFile + " (" + pages.Count + " pages) before page " + PageNumber); }
                WritePages(pages.Skip(PageNumber - 1).ToList(), DestFile);
                WritePages(pages.Take(PageNumber - 1).ToList(), SourceFile);
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>All pages of the sources, in order, into DestFile. RemoveSource deletes the sources (not DestFile); MergeText merges their text files too.</summary>
        public bool MergeFile(string[] SourceFiles, string DestFile, bool RemoveSource = true, bool MergeText = false)
        {
            try
            {
                RequireSourceDest(SourceFiles, DestFile);
                if (IsText(DestFile)) { AppendText(SourceFiles, DestFile, PageSeparator); }
                else { WritePages(AllPages(SourceFiles), DestFile); }
                if (MergeText && !IsText(DestFile))
                {
                    var texts = SourceFiles.Select(f => Files.GetTextFile(f)).Where(t => !string.IsNullOrEmpty(t)).ToList();
                    if (texts.Count > 0) { AppendText(texts, DestFile.SetType(FileTypes.GetFileExtension(texts[0])), PageSeparator); }
                }
                if (RemoveSource)
                {
                    foreach (var file in SourceFiles.Where(f => !string.Equals(Path.GetFullPath(f), Path.GetFullPath(DestFile), StringComparison.OrdinalIgnoreCase)))
                    {
                        Files.Delete(file, true, false, 2000);
                    }
                }
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>
        /// The pages of SourceFile go into DestFile before page InsertBeforePage (past the last page: at the end).
        /// With ReplacePage they take the place of as many pages from InsertBeforePage on.
        /// </summary>
        public bool InsertPages(string SourceFile, string DestFile, int InsertBeforePage, bool ReplacePage = false)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile, true);
                var inserted = AllPages(SourceFile);
                var pages = File.Exists(DestFile) ? AllPages(DestFile) : new List<FileFramePair>();
                if (InsertBeforePage < 1) { throw new ArgumentOutOfRangeException("InsertBeforePage", "Page " + InsertBeforePage + " is not in " + DestFile); }
                var at = Math.Min(InsertBeforePage - 1, pages.Count);
                if (ReplacePage) { pages.RemoveRange(at, Math.Min(inserted.Count, pages.Count - at)); }
                pages.InsertRange(at, inserted);
                WritePages(pages, DestFile, null, File.Exists(DestFile));
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Removes the pages (1-based) from SourceFile; every page given must be in it, and one page must stay.</summary>
        public bool DeletePages(string SourceFile, int[] Pages)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, null);
                var pages = AllPages(SourceFile);
                foreach (var page in Pages)
                {
                    if (page < 1 || page > pages.Count) { throw new ArgumentOutOfRangeException("Pages", "Page " + page + " is not in " + SourceFile + " (" + pages.Count + " pages)"); }
                }
                var left = pages.Where((p, i) => !Pages.Contains(i + 1)).ToList();
                if (left.Count == 0) { throw new Exception("Cannot delete every page of " + SourceFile); }
                WritePages(left, SourceFile);
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Page OutPageNumber of DestFile is replaced by page InPageNumber of SourceFile.</summary>
        public bool ReplacePDFPage(string SourceFile, string DestFile, int InPageNumber, int OutPageNumber)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile, DestFile }, DestFile, true);
                var pages = AllPages(DestFile);
                pages[Page(DestFile, OutPageNumber).Frame] = Page(SourceFile, InPageNumber);
                WritePages(pages, DestFile);
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>
        /// One page of an image or PDF as a TIFF. With a new resolution the page is scaled to it (a PDF page is drawn at
        /// it); ConvertPages applies the colour conversion.
        /// </summary>
        public bool SaveTiffPage(string SourceFile, string DestFile, int PageNumber, int NewDPIX = 0, int NewDPIY = 0, bool ConvertPages = false)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                if (!FileTypes.IsInType(DestFile, "tif")) { throw new Exception("Output file not a TIFF " + DestFile); }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DestFile)));
                var page = Page(SourceFile, PageNumber);
                var image = ReadImage(SourceFile, page.Frame, NewDPIX);
                try
                {
                    if (NewDPIX > 0 && NewDPIY > 0 && ((int)Math.Round(image.Resolution.X) != NewDPIX || (int)Math.Round(image.Resolution.Y) != NewDPIY))
                    {
                        var size = new Size((int)Math.Round(image.Width * NewDPIX / image.Resolution.X), (int)Math.Round(image.Height * NewDPIY / image.Resolution.Y));
                        var scaled = new ResampleCommand(size).Apply(image).Image;
                        scaled.Resolution = new Dpi(NewDPIX, NewDPIY, ResolutionUnit.DotsPerInch);
                        image.Dispose();
                        image = scaled;
                    }
                    if (ConvertPages) { image = Converted(image); }
                    using (var fs = new FileStream(DestFile, FileMode.Create, FileAccess.Write)) { TiffEncoderFor().Save(fs, image, null); }
                }
                finally { image.Dispose(); }
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>One page of a PDF as a PDF of its own.</summary>
        public bool SavePDFPage(string SourceFile, string DestFile, int PageNumber)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                if (!IsPdf(SourceFile) || !IsPdf(DestFile)) { throw new Exception("Both files must be PDFs: " + SourceFile + ", " + DestFile); }
                WritePages(new[] { Page(SourceFile, PageNumber) }, DestFile);
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>One page written as DestFile's type.</summary>
        public bool SaveImageAs(string SourceFile, string DestFile, int PageNumber)
        {
            return SavePagesAs(SourceFile, DestFile, new[] { PageNumber });
        }

        /// <summary>The pages (1-based, in the order given) written as DestFile's type.</summary>
        public bool SavePagesAs(string SourceFile, string DestFile, int[] PageNumbers)
        {
            try
            {
                RequireSourceDest(new[] { SourceFile }, DestFile);
                WritePages(PageNumbers.Select(p => Page(SourceFile, p)).ToList(), DestFile);
                return true;
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Whether the page (1-based) of a PDF holds text of its own rather than only a scan.</summary>
        public bool IsNativePDFPage(string FileName, int PageNum)
        {
            if (!IsPdf(FileName)) { return false; }
            try
            {
                var doc = new PdfDocument(FileName, PdfPassword);
                try { return doc.Pages[Page(FileName, PageNum).Frame].HasText(); }
                finally { doc.Close(); }
            }
            catch (Exception ex) { HandleErr(ex); return false; }
        }

        /// <summary>Reads the PDF as well as it can and writes it again to FixedFileName; returns FixedFileName, or an empty string when it could not be read.</summary>
        public string FixPDF(string FileName, string FixedFileName)
        {
            try
            {
                var temp = FixedFileName + ".fix";
                var doc = new PdfDocument(FileName, PdfPassword);
                try { doc.Save(temp); }
                finally { doc.Close(); }
                Files.Move(temp, FixedFileName, true, false, false);
                return FixedFileName;
            }
            catch (Exception ex) { HandleErr(ex); return string.Empty; }
        }

        /// <summary>Prints every page of the file on the default printer (pages drawn at 150 dpi, fitted to the paper); ShowDialog lets the user choose first.</summary>
        public void PrintPDF(string FileName, bool ShowDialog)
        {
            var count = Count(FileName);
            var next = 0;
            using (var document = new PrintDocument { DocumentName = Path.GetFileName(FileName) })
            {
                document.PrintPage += (s, e) =>
                {
                    using (var image = ReadImage(FileName, next, 150))
                    using (var bitmap = image.ToBitmap())
                    {
                        var area = e.MarginBounds;
                        var scale = Math.Min((float)area.Width / bitmap.Width, (float)area.Height / bitmap.Height);
                        e.Graphics.DrawImage(bitmap, area.Left, area.Top, bitmap.Width * scale, bitmap.Height * scale);
                    }
                    next++;
                    e.HasMorePages = next < count;
                };
                if (ShowDialog)
                {
                    using (var dialog = new System.Windows.Forms.PrintDialog { Document = document })
                    {
                        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }
                    }
                }
                document.Print();
            }
        }

        /// <summary>Whether the PDF opens with its bookmarks (outline) shown.</summary>
        public void SetPDFDisplayOutline(bool Show, string FileName)
        {
            var doc = new PdfDocument(FileName, PdfPassword);
            try
            {
                doc.DisplayOutline = Show;
                doc.Save(FileName + ".tmp");
            }
            finally { doc.Close(); }
            Files.Move(FileName + ".tmp", FileName, true, false, false);
        }

        /// <summary>
        /// The text of one page (PageNumber from 1) or of every page joined by PageSeparator (PageNumber 0). With a
        /// DestFile it is written there too (appended with Append), as UTF-8 or the system code page.
        /// </summary>
        public string GetPDFText(string SourceFile, string DestFile, bool UseUnicode, bool Append, string PageSeparator, int PageNumber)
        {
            try
            {
                string text;
                var doc = new PdfDocument(SourceFile, PdfPassword);
                try
                {
                    text = PageNumber > 0 ? doc.Pages[Page(SourceFile, PageNumber).Frame].ExtractText()
                        : string.Join(PageSeparator, doc.Pages.Select(p => p.ExtractText()));
                }
                finally { doc.Close(); }
                if (!string.IsNullOrEmpty(DestFile))
                {
                    var encoding = UseUnicode ? new UTF8Encoding(false) : Encoding.Default;
                    if (Append) { File.AppendAllText(DestFile, text, encoding); }
                    else { File.WriteAllText(DestFile, text, encoding); }
                }
                return text;
            }
            catch (Exception ex) { HandleErr(ex); return string.Empty; }
        }

        public bool HasTextLayer(string FileName)
        {
            if (!IsPdf(FileName)) { return false; }
            var doc = new PdfDocument(FileName, PdfPassword);
            try { return doc.Pages.Any(p => p.HasText()); }
            finally { doc.Close(); }
        }

        /// <summary>The value of a field of a PDF form, or an empty string when there is no such field.</summary>
        public string GetPDFFormField(string FileName, string FieldName)
        {
            try
            {
                var doc = new PdfDocument(FileName, PdfPassword);
                try { return doc.Form.GetValue(FieldName) ?? string.Empty; }
                finally { doc.Close(); }
            }
            catch (Exception ex) { HandleErr(ex); return string.Empty; }
        }

        /// <summary>Sets the fields of a PDF form in place. Returns an empty string, or what went wrong (the fields the form has not).</summary>
        public string SetPDFFormField(string FileName, string[] FieldNames, string[] FieldValues)
        {
            try
            {
                var missing = new List<string>();
                var doc = new PdfDocument(FileName, PdfPassword);
                try
                {
                    for (int i = 0; i < FieldNames.Length; i++)
                    {
                        if (!doc.Form.SetValue(FieldNames[i], i < FieldValues.Length ? FieldValues[i] : string.Empty)) { missing.Add(FieldNames[i]); }
                    }
                    doc.Save(FileName + ".tmp");
                }
                finally { doc.Close(); }
                Files.Move(FileName + ".tmp", FileName, true, false, false);
                return missing.Count == 0 ? string.Empty : "No such form field: " + string.Join(", ", missing);
            }
            catch (Exception ex) { HandleErr(ex); return ex.Message; }
        }

        /// <summary>The decoder that reads the file (PDFs included).</summary>
        public ImageDecoder GetImageDecoder(string FilePath)
        {
            using (var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var pdf = new AdvancedPdfDecoder { Password = PdfPassword };
                if (pdf.IsValidFormat(fs)) { return pdf; }
                return RegisteredDecoders.GetDecoder(fs);
            }
        }

        /// <summary>The encoder of the file's type, by its extension.</summary>
        public ImageEncoder GetImageEncoder(string FilePath)
        {
            switch (FileTypes.GetFileExtension(FilePath).ToLower())
            {
                case "tif":
                case "tiff": return TiffEncoderFor();
                case "pdf": return PdfEncoderFor();
                case "jpg":
                case "jpeg":
                case "jpe": return new JpegEncoder { Quality = JpegQuality };
                case "png": return new PngEncoder();
                case "bmp": return new BmpEncoder();
                case "gif": return new GifEncoder();
                default: throw new NotSupportedException("No encoder writes " + FilePath);
            }
        }

        #endregion

        // Tags
        private bool _allFixedStrings;

        /// <summary>Whether the job's field templates are all fixed text (UserSettings.AllFixedStrings): %DATE% is then a tag, not a template's date.</summary>
        public void SetTagFlag(bool AllFixedStrings) { _allFixedStrings = AllFixedStrings; }

        /// <summary>
        /// The value with its tags put in: %TAB%, %LF% and %n% (character code n) as characters; %CONFIGFILEFOLDER% as the
        /// folder of FileName (the job file) and the name of a special folder or environment variable as its value; with
        /// the tag flag %DATE% as today's date (yyyy-MM-dd). Other tags stay as they are.
        /// </summary>
        public string ReplaceTags(string Value, string FileName)
        {
            if (string.IsNullOrEmpty(Value)) { return string.Empty; }
            return System.Text.RegularExpressions.Regex.Replace(Value, "%([A-Za-z_][A-Za-z0-9_]*|[0-9]{1,5})%", m =>
            {
                var tag = m.Groups[1].Value;
                if (tag == "TAB" || tag == "LF" || char.IsDigit(tag[0])) { return m.Value.ReplaceAscii(); }
                if (tag.Equals("DATE", StringComparison.OrdinalIgnoreCase)) { return _allFixedStrings ? DateTime.Now.ToString("yyyy-MM-dd") : m.Value; }
                return m.Value.ReplaceDefaultSpecialFolders(FileName);
            });
        }

        #region Image processing

        /// <summary>
        /// Changes every page of FileName (written to OutFile, or in place): turned by Rotate degrees, inverted, scaled to
        /// Resize percent or resampled to the PDF resolution, and written again with the current compression (Recompress).
        /// PDF pages that are only turned keep their content. Black border, hole punch and speck removal and deskew
        /// (the imaging toolkit's document clean-up commands) come first, in that order.
        /// </summary>
        public void ProcessFile(string FileName, bool Despeckle, bool Deskew, int Rotate, bool BlackBorder, bool HolePunch, bool AutoRotate, bool Invert, string OutFile, bool Recompress, bool Resample, int Resize)
        {
            var dest = string.IsNullOrEmpty(OutFile) ? FileName : OutFile;
            var raster = Despeckle || Deskew || BlackBorder || HolePunch || Invert || Resample || (Resize > 0 && Resize != 100) || (Rotate % 90 != 0);
            if (IsPdf(FileName) && !raster)
            {
                if (Rotate % 360 != 0) { RotatePdfPages(FileName, dest, p => true, Rotate); }
                else if (!string.Equals(dest, FileName, StringComparison.OrdinalIgnoreCase)) { File.Copy(FileName, dest, true); }
                return;
            }
            if (!raster && Rotate % 360 == 0 && !Recompress && string.Equals(dest, FileName, StringComparison.OrdinalIgnoreCase)) { return; }
            WritePages(AllPages(FileName), dest, image =>
            {
                var result = image;
                if (BlackBorder) { result = new BorderRemovalCommand().Apply(result).Image; }
                if (HolePunch) { result = new HolePunchRemovalCommand().Apply(result).Image; }
                if (Despeckle) { result = new DocumentDespeckleCommand().Apply(result).Image; }
                if (Deskew) { result = new AutoDeskewCommand().Apply(result).Image; }
                if (Rotate % 360 != 0) { result = Turn(result, Rotate); }
                if (Invert) { result = Inverted(result); }
                if (Resize > 0 && Resize != 100) { result = Scaled(result, result.Width * Resize / 100, result.Height * Resize / 100, result.Resolution.X, result.Resolution.Y); }
                else if (Resample && ((int)result.Resolution.X != PDFXResolution || (int)result.Resolution.Y != PDFYResolution))
                {
                    result = Scaled(result, (int)Math.Round(result.Width * PDFXResolution / result.Resolution.X), (int)Math.Round(result.Height * PDFYResolution / result.Resolution.Y), PDFXResolution, PDFYResolution);
                }
                return result;
            });
        }

        /// <summary>Every page of the file turned upright as the OCR engine finds it (SimpleOCR.Upright); PDF pages are drawn at the PDF resolution.</summary>
        public void AutoRotate(string FileName)
        {
            ChangePages(FileName, (page, image) => Simple.OCREdit.SimpleOCR.Upright(image));
        }

        /// <summary>Writes the file again with each page (from 0) as change gives it back.</summary>
        internal void ChangePages(string FileName, Func<int, AtalaImage, AtalaImage> change)
        {
            var index = 0;
            WritePages(AllPages(FileName), FileName, image => change(index++, image));
        }

        /// <summary>Turns the even and/or odd pages (1-based) of the file by Angle degrees clockwise.</summary>
        public void RotateEvenOdd(string SourceFile, bool EvenPages, bool OddPages, int Angle)
        {
            Func<int, bool> chosen = page => page % 2 == 0 ? EvenPages : OddPages;
            if (IsPdf(SourceFile) && Angle % 90 == 0) { RotatePdfPages(SourceFile, SourceFile, chosen, Angle); return; }
            var pages = AllPages(SourceFile);
            var index = 0;
            WritePages(pages, SourceFile, image => chosen(++index) ? Turn(image, Angle) : image);
        }

        private void RotatePdfPages(string SourceFile, string DestFile, Func<int, bool> chosen, int angle)
        {
            var doc = new PdfDocument(SourceFile, PdfPassword);
            try
            {
                for (int i = 0; i < doc.Pages.Count; i++)
                {
                    if (chosen(i + 1)) { doc.Pages[i].Rotation = (PdfPageRotation)((((int)doc.Pages[i].Rotation + angle) % 360 + 360) % 360); }
                }
                doc.Save(DestFile + ".tmp");
            }
            finally { doc.Close(); }
            Files.Move(DestFile + ".tmp", DestFile, true, false, false);
        }

        /// <summary>The region (pixels of the page; a PDF page drawn at the PDF resolution) of page Page (from 1) written to DestFile, made black and white with Binarize.</summary>
        public void CropImage(string SourceFile, string DestFile, Rectangle Region, int Page, bool Binarize)
        {
            var frame = this.Page(SourceFile, Page).Frame;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DestFile)));
            using (var image = ReadImage(SourceFile, frame))
            {
                var area = Rectangle.Intersect(Region, new Rectangle(0, 0, image.Width, image.Height));
                if (area.Width <= 0 || area.Height <= 0) { throw new ArgumentException("The region is outside the page"); }
                var cropped = Crop(image, area);
                if (Binarize && cropped.PixelFormat != PixelFormat.Pixel1bppIndexed)
                {
                    using (var gray = cropped.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale))
                    {
                        cropped.Dispose();
                        cropped = new BinarizeCommand().Apply(gray).Image;
                        cropped.Resolution = image.Resolution;
                    }
                }
                using (cropped)
                using (var fs = new FileStream(DestFile, FileMode.Create, FileAccess.Write))
                {
                    GetImageEncoder(DestFile).Save(fs, cropped, null);
                }
            }
        }

        /// <summary>
        /// Burns the annotations of a TIFF's pages (the XMP layer the viewer saves with each page) into the page
        /// images, which then keep no annotation layer. With AddDemo "DEMO" goes across every page.
        /// PDF annotations are left as they are.
        /// </summary>
        public void BurnAnnotations(string FileName, bool AddDemo)
        {
            if (FileTypes.IsInType(FileName, "tif"))
            {
                var layers = new List<byte[]>();
                using (var fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var count = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                    for (int i = 0; i < count; i++) { layers.Add(new Atalasoft.Imaging.Metadata.XmpParser().BytesFromImage(fs, i)); }
                }
                if (layers.Any(l => l != null))
                {
                    var page = 0;
                    WritePages(AllPages(FileName), FileName, image => Burnt(image, layers[page++]));
                }
            }
            if (!AddDemo) { return; }
            ImprintImage(FileName, "DEMO", 1, 0, new Point(0, 0), 72, "DejaVu Sans", false, 0, "", false, false, false, true, false, 1.0, 45);
        }

        /// <summary>The page with the annotations of its XMP layer drawn in, as the annotation viewer burns them.</summary>
        private static AtalaImage Burnt(AtalaImage image, byte[] layer)
        {
            if (layer == null) { return image; }
            using (var viewer = new Atalasoft.Annotate.UI.AnnotateViewer())
            {
                viewer.Image = image;
                var annotations = new Atalasoft.Annotate.UI.LayerAnnotation();
                viewer.Annotations.Layers.Add(annotations);
                viewer.Annotations.Load(layer, annotations, Atalasoft.Annotate.AnnotationDataFormat.Xmp);
                viewer.Burn();
                var result = (AtalaImage)viewer.Image.Clone();
                if (image.PixelFormat != PixelFormat.Pixel1bppIndexed) { return result; }
                using (result) { return result.GetChangedPixelFormat(PixelFormat.Pixel1bppIndexed); }
            }
        }

        /// <summary>
        /// Writes Imprint on pages StartPage to EndPage (from 1; EndPage 0 or less means the last page) at Position
        /// (pixels of the page; from the bottom right corner with BottomRight). With PageNumbers the page number follows
        /// after Separator, padded to PageLength digits. An Imprint that names an image file puts that image there
        /// instead. Background puts a white box behind the text; Opacity (0 to 1) and Rotation (degrees) apply to it.
        /// PDF pages imprinted are drawn at the PDF resolution and replaced by the imprinted image; the others are carried over as they are.
        /// </summary>
        public void ImprintImage(string FileName, string Imprint, int StartPage, int EndPage, Point Position, int FontSize, string Font, bool BottomRight, int PageLength, string Separator, bool Background, bool Annotation, bool PageNumbers, bool Bold, bool Italic, double Opacity, int Rotation)
        {
            var pages = AllPages(FileName);
            if (StartPage < 1) { StartPage = 1; }
            if (EndPage <= 0 || EndPage > pages.Count) { EndPage = pages.Count; }
            var stamp = File.Exists(Imprint) ? new Bitmap(Imprint) : null;
            try
            {
                var page = 0;
                WritePages(pages, FileName, image =>
                {
                    page++;
                    if (page < StartPage || page > EndPage) { return image; }
                    var text = PageNumbers ? Imprint + Separator + page.ToString().PadLeft(PageLength, '0') : Imprint;
                    return Imprinted(image, text, stamp, Position, FontSize, Font, BottomRight, Background, Bold, Italic, Opacity, Rotation);
                });
            }
            finally { if (stamp != null) { stamp.Dispose(); } }
        }

        private static AtalaImage Imprinted(AtalaImage image, string text, Bitmap stamp, Point position, int fontSize, string font, bool bottomRight, bool background, bool bold, bool italic, double opacity, int rotation)
        {
            var bilevel = image.PixelFormat == PixelFormat.Pixel1bppIndexed;
            using (var color = image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr))
            using (var bitmap = color.ToBitmap())
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    var alpha = (int)Math.Round(255 * Math.Max(0, Math.Min(1, opacity <= 0 ? 1 : opacity)));
                    // Points at the page's resolution, so the type has the same size on paper at any resolution.
                    var style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
                    using (var type = new Font(string.IsNullOrEmpty(font) ? "DejaVu Sans" : font, Math.Max(1, fontSize) * (float)image.Resolution.Y / 72f, style, GraphicsUnit.Pixel))
                    {
                        SizeF size = stamp != null ? new SizeF(stamp.Width, stamp.Height) : g.MeasureString(text, type);
                        var x = bottomRight ? bitmap.Width - position.X - size.Width : position.X;
                        var y = bottomRight ? bitmap.Height - position.Y - size.Height : position.Y;
                        g.TranslateTransform(x, y);
                        g.RotateTransform(rotation);
                        if (stamp != null) { g.DrawImage(stamp, 0, 0, stamp.Width, stamp.Height); }
                        else
                        {
                            if (background) { g.FillRectangle(Brushes.White, 0, 0, size.Width, size.Height); }
                            using (var brush = new SolidBrush(Color.FromArgb(alpha, Color.Black))) { g.DrawString(text, type, brush, 0, 0); }
                        }
                    }
                }
                var result = AtalaImage.FromBitmap(bitmap);
                result.Resolution = image.Resolution;
                image.Dispose();
                if (!bilevel) { return result; }
                using (result) { return result.GetChangedPixelFormat(PixelFormat.Pixel1bppIndexed); }
            }
        }

        private static AtalaImage Turn(AtalaImage image, int angle)
        {
            angle = ((angle % 360) + 360) % 360;
            if (angle == 0) { return image; }
            var bilevel = image.PixelFormat == PixelFormat.Pixel1bppIndexed;
            using (var color = image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr))
            using (var bitmap = color.ToBitmap())
            {
                Bitmap turned;
                if (angle % 90 == 0)
                {
                    turned = (Bitmap)bitmap.Clone();
                    turned.RotateFlip(angle == 90 ? RotateFlipType.Rotate90FlipNone : angle == 180 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
                }
                else
                {
                    var r = angle * Math.PI / 180;
                    int w = (int)Math.Ceiling(Math.Abs(bitmap.Width * Math.Cos(r)) + Math.Abs(bitmap.Height * Math.Sin(r)));
                    int h = (int)Math.Ceiling(Math.Abs(bitmap.Width * Math.Sin(r)) + Math.Abs(bitmap.Height * Math.Cos(r)));
                    turned = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    using (var g = Graphics.FromImage(turned))
                    {
                        g.Clear(Color.White);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.TranslateTransform(w / 2f, h / 2f);
                        g.RotateTransform(angle);
                        g.DrawImage(bitmap, -bitmap.Width / 2f, -bitmap.Height / 2f, bitmap.Width, bitmap.Height);
                    }
                }
                using (turned)
                {
                    var result = AtalaImage.FromBitmap(turned);
                    var swap = angle == 90 || angle == 270;
                    result.Resolution = swap ? new Dpi(image.Resolution.Y, image.Resolution.X, image.Resolution.Units) : image.Resolution;
                    image.Dispose();
                    if (!bilevel) { return result; }
                    using (result) { return result.GetChangedPixelFormat(PixelFormat.Pixel1bppIndexed); }
                }
            }
        }

        private static AtalaImage Inverted(AtalaImage image)
        {
            var result = (AtalaImage)image.Clone();
            if (result.PixelFormat == PixelFormat.Pixel1bppIndexed || result.PixelFormat == PixelFormat.Pixel8bppIndexed)
            {
                result.Palette = new Palette(result.Palette.ToArray().Select(c => Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B)).ToArray());
            }
            else
            {
                // Gray and colour bytes are turned over; the alpha of 32 bit pixels stays.
                var alpha = result.PixelFormat == PixelFormat.Pixel32bppBgra;
                using (var pixels = result.PixelMemory.AcquirePixelAccessor())
                {
                    for (int y = 0; y < result.Height; y++)
                    {
                        var row = pixels.AcquireScanline(y);
                        for (int x = 0; x < row.Length; x++) { if (!alpha || x % 4 != 3) { row[x] = (byte)(255 - row[x]); } }
                        pixels.ReleaseScanline();
                    }
                }
            }
            image.Dispose();
            return result;
        }

        private static AtalaImage Scaled(AtalaImage image, int width, int height, double dpiX, double dpiY)
        {
            var result = new ResampleCommand(new Size(Math.Max(1, width), Math.Max(1, height))).Apply(image).Image;
            result.Resolution = new Dpi(dpiX, dpiY, ResolutionUnit.DotsPerInch);
            image.Dispose();
            return result;
        }

        private static AtalaImage Crop(AtalaImage image, Rectangle area)
        {
            using (var color = image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr))
            using (var bitmap = color.ToBitmap())
            using (var part = bitmap.Clone(area, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                var result = AtalaImage.FromBitmap(part);
                result.Resolution = image.Resolution;
                if (image.PixelFormat == PixelFormat.Pixel24bppBgr) { return result; }
                using (result) { return result.GetChangedPixelFormat(image.PixelFormat == PixelFormat.Pixel1bppIndexed ? PixelFormat.Pixel1bppIndexed : PixelFormat.Pixel24bppBgr); }
            }
        }

        #endregion

        // Text positions (the OCR worker is in FileClientOcr.cs)
        /// <summary>FindAllTextBoundingBoxes for the runs of words that read Text (in any case, one space between words).</summary>
        public List<RectangleF> FindAllTextBoundingBoxes(string SourceFile, string Text)
        {
            var text = string.Join(" ", Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            return FindAllTextBoundingBoxes(SourceFile, segment => string.Equals(segment, text, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The bounds (pixels of page 1; a PDF page drawn at the PDF resolution) of the runs of words of a line, as the OCR
        /// engine reads them, that Matches takes (their words joined by a space): from each word the shortest run, left
        /// out when the run without its first word is taken too.
        /// </summary>
        public List<RectangleF> FindAllTextBoundingBoxes(string SourceFile, Func<string, bool> Matches)
        {
            List<List<Atalasoft.Ocr.OcrWord>> lines;
            using (var image = ReadImage(SourceFile, Page(SourceFile, 1).Frame)) { lines = WordLines(image); }
            var found = new List<RectangleF>();
            foreach (var line in lines)
            {
                for (int first = 0; first < line.Count; first++)
                {
                    for (int last = first; last < line.Count; last++)
                    {
                        if (!Matches(Joined(line, first, last))) { continue; }
                        if (last == first || !Matches(Joined(line, first + 1, last)))
                        {
                            found.Add(line.Skip(first).Take(last - first + 1).Select(w => (RectangleF)w.Bounds).Aggregate(RectangleF.Union));
                        }
                        break;
                    }
                }
            }
            return found;
        }

        private static string Joined(List<Atalasoft.Ocr.OcrWord> line, int first, int last)
        {
            return string.Join(" ", line.Skip(first).Take(last - first + 1).Select(w => w.Text));
        }

        /// <summary>The lines of words the OCR engine reads on the page, in reading order, each word with its bounds in pixels.</summary>
        private static List<List<Atalasoft.Ocr.OcrWord>> WordLines(AtalaImage image)
        {
            using (var engine = new Atalasoft.Ocr.Abbyy.AbbyyEngine())
            {
                return engine.Recognize(image).Regions.SelectMany(r => r.Lines).Select(l => l.Words).Where(w => w.Count > 0).ToList();
            }
        }

        /// <summary>The words whose bounds meet the region.</summary>
        public List<RectangleF> GetIntersectingRectangles(List<RectangleF> Words, RectangleF Region)
        {
            return Words.Where(w => w.IntersectsWith(Region)).ToList();
        }

        /// <summary>
        /// The words the OCR engine reads on Page (from 1) whose bounds meet the zone X, Y, W, H, in pixels at XRes by YRes
        /// dots per inch (a PDF page is drawn at XRes; an image's own resolution scales the zone), in reading order:
        /// words joined by a space, lines by a line break.
        /// </summary>
        public string MatchZoneToText(string SourceFile, int Page, int X, int Y, int W, int H, int XRes, int YRes)
        {
            using (var image = ReadImage(SourceFile, this.Page(SourceFile, Page).Frame, XRes))
            {
                double sx = image.Resolution.X / XRes, sy = image.Resolution.Y / YRes;
                var zone = new RectangleF((float)(X * sx), (float)(Y * sy), (float)(W * sx), (float)(H * sy));
                var lines = WordLines(image).Select(l => string.Join(" ", l.Where(w => zone.IntersectsWith(w.Bounds)).Select(w => w.Text)));
                return string.Join(Environment.NewLine, lines.Where(l => l.Length > 0));
            }
        }
    }
}

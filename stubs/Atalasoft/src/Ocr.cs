// Stands in for Atalasoft's OCR engine layer (namespace Atalasoft.Ocr): the engine base that prepares each image
// (raising ImageIntroduction, ImageTransformation and ImageSendOff), recognises it by handing on to the engine
// stand-in in stubs/ABBYY (Debian's tesseract), and translates a whole image source to a searchable PDF (PDF/A through
// PDFsharp when the PdfTranslator asks for it), hOCR, ALTO or the formats of Ocr.Writers.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ImageProcessing.Document;
using PdfSharp.Pdf.IO;

namespace Atalasoft.Ocr
{
    public class OcrWord
    {
        public OcrWord(string text, Rectangle bounds, float confidence)
        {
            Text = text;
            Bounds = bounds;
            Confidence = confidence;
        }

        public string Text { get; private set; }
        public Rectangle Bounds { get; private set; }
        public float Confidence { get; private set; }
    }

    public class OcrLine
    {
        public List<OcrWord> Words { get; } = new List<OcrWord>();

        public string Text
        {
            get
            {
                var parts = new List<string>();
                foreach (OcrWord w in Words) parts.Add(w.Text);
                return string.Join(" ", parts);
            }
        }
    }

    public class OcrTextRegion
    {
        public OcrTextRegion(Rectangle bounds) { Bounds = bounds; }

        public Rectangle Bounds { get; private set; }
        public List<OcrLine> Lines { get; } = new List<OcrLine>();
    }

    public class OcrPage
    {
        public OcrPage(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public List<OcrTextRegion> Regions { get; } = new List<OcrTextRegion>();

        /// <summary>The text, one line after another on lines of their own; with regionBreaks, an empty line between regions.</summary>
        public string GetTextString(bool regionBreaks)
        {
            var lines = new List<string>();
            for (int r = 0; r < Regions.Count; r++)
            {
                if (regionBreaks && r > 0) lines.Add(string.Empty);
                foreach (OcrLine line in Regions[r].Lines) lines.Add(line.Text);
            }
            return string.Join(Environment.NewLine, lines);
        }
    }

    public class OcrImagePreprocessingEventArgs : EventArgs
    {
        public OcrImagePreprocessingEventArgs(AtalaImage imageIn) { ImageIn = imageIn; }

        public AtalaImage ImageIn { get; private set; }

        /// <summary>Set by a handler to have the engine go on with another image.</summary>
        public AtalaImage ImageOut { get; set; }
    }

    public delegate void OcrImagePreprocessingEventHandler(object sender, OcrImagePreprocessingEventArgs e);

    public class OcrDocumentProgressEventArgs : EventArgs
    {
        public OcrDocumentProgressEventArgs(int progress) { Progress = progress; }

        public int Progress { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void OcrDocumentProgressEventHandler(object sender, OcrDocumentProgressEventArgs e);

    public class OcrPreprocessingOptions
    {
        /// <summary>Turns each page upright (by tesseract's orientation detection) before recognition.</summary>
        public bool AutoRotate { get; set; }
        /// <summary>
        /// Deskew and Despeckle are stored but never read by this stub, so pages go to recognition
        /// neither straightened nor cleaned of specks; in Atalasoft's engine these options have
        /// each page deskewed or despeckled before it is read.
        /// </summary>
        public bool Deskew { get; set; }
        public bool Despeckle { get; set; }
        public bool ToBilevel { get; set; }
        public bool Invert { get; set; }
        public bool FlipLeftRight { get; set; }
    }

    public abstract class FontMapper { }

    /// <summary>Maps every font of the output to one font.</summary>
    public class InternalStaticFontMapper : FontMapper
    {
        public InternalStaticFontMapper(string fontName) { FontName = fontName; }

        public string FontName { get; private set; }
    }

    public enum PdfTranslatorOutputType { OutputText, OutputImageOnly, OutputTextOnly }

    public enum PdfImageCompressionType { Flate, Ccitt346, Jpeg, Jpeg2000 }

    public delegate PdfImageCompressionType PdfCompressionSelector(PixelFormat pixelFormat);

    public interface ITranslator
    {
        bool Supports(string mimeType);
    }

    /// <summary>The settings of searchable PDF output (the page image with its recognised text beneath).</summary>
    public class PdfTranslator : ITranslator
    {
        public PdfTranslatorOutputType OutputType { get; set; }
        public bool GenerateDefaultColorProfile { get; set; }
        public PdfCompressionSelector CompressionSelector { get; set; }
        public bool AutoPageRotation { get; set; }
        public Atalasoft.PdfDoc.PdfDocumentType DocumentType { get; set; }
        public bool UseCompressedObjectStreams { get; set; }

        public bool Supports(string mimeType) { return mimeType == "application/pdf"; }
    }

    public abstract class OcrEngine : IDisposable
    {
        private bool _initialized;

        public OcrPreprocessingOptions PreprocessingOptions { get; } = new OcrPreprocessingOptions();
        public CultureInfo RecognitionCulture { get; set; } = new CultureInfo("en");
        public List<ITranslator> Translators { get; } = new List<ITranslator>();
        public FontMapper FontMapper { get; set; }

        /// <summary>Raised first for each image taken in.</summary>
        public event OcrImagePreprocessingEventHandler ImageIntroduction;
        /// <summary>Raised with the image as preprocessing left it (turned upright, binarized, ...).</summary>
        public event OcrImagePreprocessingEventHandler ImageTransformation;
        /// <summary>Raised last, with the image that goes to recognition.</summary>
        public event OcrImagePreprocessingEventHandler ImageSendOff;
        public event OcrDocumentProgressEventHandler DocumentProgress;

        public virtual void Initialize()
        {
            if (!FREngine.Tesseract.Available()) throw new InvalidOperationException("The OCR engine (tesseract) cannot be run.");
            _initialized = true;
        }

        public virtual void ShutDown() { _initialized = false; }

        public virtual void Dispose() { ShutDown(); }

        public CultureInfo[] GetSupportedRecognitionCultures()
        {
            var cultures = new List<CultureInfo>();
            foreach (string code in FREngine.Tesseract.Languages())
            {
                CultureInfo culture = CultureFromCode(code);
                if (culture != null && !cultures.Contains(culture)) cultures.Add(culture);
            }
            return cultures.ToArray();
        }

        private static CultureInfo CultureFromCode(string code)
        {
            foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
                if (c.ThreeLetterISOLanguageName == code && c.Name.Length > 0) return c;
            return null;
        }

        /// <summary>The tesseract languages to read with ("eng+deu").</summary>
        protected virtual string LanguageCodes()
        {
            return RecognitionCulture == null ? "eng" : RecognitionCulture.ThreeLetterISOLanguageName;
        }

        public OcrPage Recognize(AtalaImage image)
        {
            AtalaImage prepared = Prepare(image);
            try { return RecognizePrepared(prepared, null); }
            finally { if (!ReferenceEquals(prepared, image)) prepared.Dispose(); }
        }

        /// <summary>Runs the preparation of one image and its events; returns the image that goes to recognition.</summary>
        protected AtalaImage Prepare(AtalaImage image)
        {
            if (!_initialized) Initialize();
            AtalaImage current = Raise(ImageIntroduction, image);

            AtalaImage transformed = Transform(current);
            AtalaImage afterEvent = Raise(ImageTransformation, transformed);
            AtalaImage sent = Raise(ImageSendOff, afterEvent);
            // The copies made here are the engine's own; the caller's image and what handlers gave are left to them.
            if (!ReferenceEquals(transformed, current) && !ReferenceEquals(transformed, afterEvent) && !ReferenceEquals(transformed, sent)) transformed.Dispose();
            return sent;
        }

        private AtalaImage Raise(OcrImagePreprocessingEventHandler handler, AtalaImage image)
        {
            if (handler == null) return image;
            var e = new OcrImagePreprocessingEventArgs(image);
            handler(this, e);
            return e.ImageOut ?? image;
        }

        private AtalaImage Transform(AtalaImage image)
        {
            AtalaImage current = image;
            OcrPreprocessingOptions o = PreprocessingOptions;
            if (o.AutoRotate)
            {
                string png = TempPng(current);
                int turn;
                try { turn = FREngine.Tesseract.Orientation(png, (int)current.Resolution.X); }
                catch (Exception) { turn = -1; }
                finally { File.Delete(png); }
                if (turn > 0) current = Replace(current, image, Turn(current, turn));
            }
            if (o.FlipLeftRight) current = Replace(current, image, Turn(current, -1));
            if (o.ToBilevel && current.PixelFormat != PixelFormat.Pixel1bppIndexed)
                current = Replace(current, image, new BinarizeCommand(BinarizeMethod.BradleyLocalThreshold) { ApplyToAnyPixelFormat = true }.Apply(current).Image);
            if (o.Invert) current = Replace(current, image, Inverted(current));
            return current;
        }

        private static AtalaImage Replace(AtalaImage current, AtalaImage original, AtalaImage next)
        {
            if (!ReferenceEquals(current, original)) current.Dispose();
            return next;
        }

        /// <summary>The image turned clockwise by degrees (90, 180, 270), or mirrored left to right for -1.</summary>
        internal static AtalaImage Turn(AtalaImage image, int degrees)
        {
            bool direct = image.PixelFormat == PixelFormat.Pixel8bppGrayscale || image.PixelFormat == PixelFormat.Pixel24bppBgr
                || image.PixelFormat == PixelFormat.Pixel32bppBgr || image.PixelFormat == PixelFormat.Pixel32bppBgra;
            AtalaImage source = direct ? image : image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr);
            int w = source.Width, h = source.Height, n = source.ColorDepth / 8;
            bool swap = degrees == 90 || degrees == 270;
            var turned = new AtalaImage(swap ? h : w, swap ? w : h, source.PixelFormat);
            turned.Resolution = swap ? new Dpi(image.Resolution.Y, image.Resolution.X, image.Resolution.Units) : image.Resolution;
            for (int y = 0; y < turned.Height; y++)
            {
                byte[] d = turned.Rows[y];
                for (int x = 0; x < turned.Width; x++)
                {
                    int sx, sy;
                    switch (degrees)
                    {
                        case 90: sx = y; sy = h - 1 - x; break;
                        case 180: sx = w - 1 - x; sy = h - 1 - y; break;
                        case 270: sx = w - 1 - y; sy = x; break;
                        default: sx = w - 1 - x; sy = y; break;
                    }
                    Buffer.BlockCopy(source.Rows[sy], sx * n, d, x * n, n);
                }
            }
            if (direct) return turned;
            source.Dispose();
            AtalaImage back = turned.GetChangedPixelFormat(image.PixelFormat == PixelFormat.Pixel1bppIndexed ? PixelFormat.Pixel1bppIndexed : PixelFormat.Pixel8bppGrayscale);
            turned.Dispose();
            return back;
        }

        private static AtalaImage Inverted(AtalaImage image)
        {
            AtalaImage copy = image.PixelFormat == PixelFormat.Pixel24bppBgr || image.PixelFormat == PixelFormat.Pixel8bppGrayscale || image.PixelFormat == PixelFormat.Pixel1bppIndexed
                ? (AtalaImage)image.Clone() : image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr);
            for (int y = 0; y < copy.Height; y++)
            {
                byte[] row = copy.Rows[y];
                for (int i = 0; i < row.Length; i++) row[i] = (byte)~row[i];
            }
            return copy;
        }

        internal static string TempPng(AtalaImage image)
        {
            string path = Path.Combine(Path.GetTempPath(), "ocr-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(path, Gdi.Png(image));
            return path;
        }

        /// <summary>Recognises a prepared image: the whole page, or only the given areas (one region and one line each).</summary>
        protected OcrPage RecognizePrepared(AtalaImage image, IList<OcrArea> areas)
        {
            var page = new OcrPage(image.Width, image.Height);
            int dpi = (int)image.Resolution.X;
            if (areas == null)
            {
                string png = TempPng(image);
                try
                {
                    OcrTextRegion region = null;
                    OcrLine line = null;
                    int block = -1, key = -1;
                    foreach (FREngine.Word w in FREngine.Tesseract.Words(png, LanguageCodes(), 3, null, dpi))
                    {
                        if (w.Block != block)
                        {
                            block = w.Block;
                            region = new OcrTextRegion(Rectangle.Empty);
                            page.Regions.Add(region);
                            key = -1;
                        }
                        int lineKey = w.Paragraph * 10000 + w.Line;
                        if (lineKey != key)
                        {
                            key = lineKey;
                            line = new OcrLine();
                            region.Lines.Add(line);
                        }
                        line.Words.Add(new OcrWord(w.Text, new Rectangle(w.Left, w.Top, w.Width, w.Height), w.Confidence));
                    }
                }
                finally { File.Delete(png); }
                return page;
            }

            foreach (OcrArea area in areas)
            {
                Rectangle r = Rectangle.Intersect(area.Bounds, new Rectangle(0, 0, image.Width, image.Height));
                var region = new OcrTextRegion(area.Bounds);
                var line = new OcrLine();
                region.Lines.Add(line);
                page.Regions.Add(region);
                if (r.Width <= 0 || r.Height <= 0) continue;
                using (AtalaImage crop = Crop(image, r))
                {
                    string png = TempPng(crop);
                    try
                    {
                        foreach (FREngine.Word w in FREngine.Tesseract.Words(png, LanguageCodes(), 7, area.Characters, dpi))
                            line.Words.Add(new OcrWord(w.Text, new Rectangle(r.X + w.Left, r.Y + w.Top, w.Width, w.Height), w.Confidence));
                    }
                    finally { File.Delete(png); }
                }
            }
            return page;
        }

        /// <summary>An area of the page to read on its own, with the characters it may hold (empty: any).</summary>
        protected class OcrArea
        {
            public Rectangle Bounds;
            public string Characters;
        }

        /// <summary>A part of an image, with a white margin so that text at its edge can be read.</summary>
        private static AtalaImage Crop(AtalaImage image, Rectangle r)
        {
            const int margin = 10;
            var crop = new AtalaImage(r.Width + 2 * margin, r.Height + 2 * margin, PixelFormat.Pixel8bppGrayscale, Color.White);
            crop.Resolution = image.Resolution;
            var bgr = new byte[image.Width * 3];
            for (int y = 0; y < r.Height; y++)
            {
                image.ReadBgr(r.Y + y, bgr);
                byte[] d = crop.Rows[y + margin];
                for (int x = 0; x < r.Width; x++)
                {
                    int i = (r.X + x) * 3;
                    d[x + margin] = AtalaImage.Luminance(bgr[i + 2], bgr[i + 1], bgr[i]);
                }
            }
            return crop;
        }

        /// <summary>Recognises every image of the source and writes them out in the given format
        /// (application/pdf: each page image with its text beneath, as a searchable PDF; others: see OcrWriters).</summary>
        public void Translate(ImageSource images, string mimeType, Stream output)
        {
            string format;
            switch (mimeType)
            {
                case "application/pdf": format = "pdf"; break;
                case "text/html": format = "hocr"; break;
                case "text/xml-alto": format = "alto"; break;
                default:
                    if (!OcrWriters.Writes(mimeType)) throw new NotSupportedException("No translator writes " + mimeType + ".");
                    format = null;
                    break;
            }
            if (!_initialized) Initialize();
            string folder = Path.Combine(Path.GetTempPath(), "ocr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pages = new List<string>();
                var recognized = new List<OcrPage>();
                var dpis = new List<float>();
                int total = Math.Max(1, images.TotalImages);
                while (images.HasMoreImages())
                {
                    AtalaImage image = images.AcquireNext();
                    if (image == null) continue;
                    AtalaImage prepared = Prepare(image);
                    string png = Path.Combine(folder, pages.Count + ".png");
                    dpis.Add((float)prepared.Resolution.X);
                    if (format == null)
                    {
                        recognized.Add(RecognizePrepared(prepared, null));
                        pages.Add(png); // counted only: the page is read from memory
                    }
                    else
                    {
                        File.WriteAllBytes(png, Gdi.Png(prepared));
                        // hOCR and ALTO: the pages are read together below, into one document
                        pages.Add(format != "pdf" ? png : FREngine.Tesseract.Render(png, Path.Combine(folder, pages.Count.ToString()), LanguageCodes(), (int)prepared.Resolution.X, format));
                    }
                    if (!ReferenceEquals(prepared, image)) prepared.Dispose();
                    images.Release(image);
                    if (DocumentProgress != null)
                    {
                        var e = new OcrDocumentProgressEventArgs(pages.Count * 100 / total);
                        DocumentProgress(this, e);
                        if (e.Cancel) return;
                    }
                }
                if (pages.Count == 0) throw new InvalidOperationException("No image to translate.");
                if (format == null) OcrWriters.Write(mimeType, recognized, dpis, output, folder);
                else if (format == "pdf") WritePdf(pages, output, Translators.FindLast(t => t is PdfTranslator) as PdfTranslator);
                else
                {
                    // tesseract reads the list of page images, at the first page's resolution; the images are named
                    // without the work folder, which goes away
                    string list = Path.Combine(folder, "pages.txt");
                    File.WriteAllLines(list, pages);
                    string doc = File.ReadAllText(FREngine.Tesseract.Render(list, Path.Combine(folder, "pages"), LanguageCodes(), (int)dpis[0], format)).Replace(folder + Path.DirectorySeparatorChar, "");
                    // ALTO counts its pages from 1
                    if (format == "alto") doc = Regex.Replace(doc, "PHYSICAL_IMG_NR=\"(\\d+)\" ID=\"page_\\d+\"", m => string.Format("PHYSICAL_IMG_NR=\"{0}\" ID=\"page_{0}\"", int.Parse(m.Groups[1].Value) + 1));
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(doc);
                    output.Write(bytes, 0, bytes.Length);
                }
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (Exception) { }
            }
        }

        /// <summary>The pages as one PDF; PDF/A (with its identification and an sRGB output intent) when the settings ask for it.</summary>
        private static void WritePdf(List<string> pages, Stream output, PdfTranslator settings)
        {
            bool pdfA = settings != null && settings.DocumentType == Atalasoft.PdfDoc.PdfDocumentType.PdfA1b;
            if (pages.Count == 1 && !pdfA)
            {
                byte[] bytes = File.ReadAllBytes(pages[0]);
                output.Write(bytes, 0, bytes.Length);
                return;
            }
            using (var doc = new PdfSharp.Pdf.PdfDocument())
            {
                foreach (string page in pages)
                    using (var part = PdfReader.Open(page, PdfDocumentOpenMode.Import))
                        foreach (PdfSharp.Pdf.PdfPage p in part.Pages) doc.AddPage(p);
                // after the pages: PDFsharp's PDF/A takes no imported page
                if (pdfA) doc.SetPdfA();
                doc.Save(output, false);
            }
        }
    }
}

// Stands in for Atalasoft DotImage's PDF codec (namespace Atalasoft.Imaging.Codec.Pdf): pages are read as images by
// Debian's poppler-utils (pdftoppm) at the decoder's resolution; images are written as PDF pages by PDFsharp.
using System;
using System.Diagnostics;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;

namespace Atalasoft.Imaging.Codec.Pdf
{
    public enum PdfCompressionType { FlateEncode, AdaptiveFlate, Group4Fax, BaselineJpeg, JPX }

    public class PdfCodecCompression : CodecCompression
    {
        public PdfCodecCompression(PdfCompressionType compression) : this(compression, 80) { }

        public PdfCodecCompression(PdfCompressionType compression, int jpegQuality)
        {
            Compression = compression;
            JpegQuality = jpegQuality;
        }

        public PdfCompressionType Compression { get; set; }
        public int JpegQuality { get; set; }
    }

    public class PdfDecoder : ImageDecoder
    {
        /// <summary>The dots per inch a page is rendered at.</summary>
        public int Resolution { get; set; } = 200;

        public override bool IsValidFormat(Stream stream)
        {
            return StartsWith(Head(stream, 5), 0x25, 0x50, 0x44, 0x46, 0x2D); // %PDF-
        }

        public override ImageInfo GetImageInfo(Stream stream)
        {
            stream.Position = 0;
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            stream.Position = 0;
            copy.Position = 0;
            using (var doc = PdfReader.Open(copy, PdfDocumentOpenMode.Import))
                return new ImageInfo { FrameCount = doc.PageCount };
        }

        public override AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress)
        {
            string folder = Path.Combine(Path.GetTempPath(), "pdfdecoder-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string pdf = Path.Combine(folder, "in.pdf");
                stream.Position = 0;
                using (var fs = File.Create(pdf)) stream.CopyTo(fs);
                stream.Position = 0;
                string prefix = Path.Combine(folder, "page");
                var psi = new ProcessStartInfo("pdftoppm", string.Format("-f {0} -l {0} -r {1} -png -singlefile \"{2}\" \"{3}\"", frameIndex + 1, Resolution, pdf, prefix))
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                string err;
                using (Process p = Process.Start(psi))
                {
                    err = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException("pdftoppm: " + err.Trim());
                }
                using (var png = new MemoryStream(File.ReadAllBytes(prefix + ".png")))
                {
                    AtalaImage page = new PngDecoder().Read(png, 0, progress);
                    page.Resolution = new Dpi(Resolution, Resolution, ResolutionUnit.DotsPerInch);
                    return page;
                }
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (Exception) { }
            }
        }
    }

    /// <summary>One page per image, sized by the image's resolution; SetEncoderCompression chooses each image's compression.</summary>
    public class PdfEncoder : ImageEncoder
    {
        public event EncoderCompressionEventHandler SetEncoderCompression;

        public int JpegQuality { get; set; } = 80;
        /// <summary>
        /// Here a JPX choice is written as baseline JPEG, and Group4Fax or AdaptiveFlate go through
        /// a PNG just as FlateEncode does; DotImage embeds JPX images as JPEG 2000 and Group4Fax
        /// ones as CCITT Group 4 data.
        /// </summary>
        public bool Linearized { get; set; }
        public bool UseAdvancedImageCompression { get; set; }

        public override void Save(Stream stream, AtalaImage image, ProgressEventHandler progress)
        {
            using (var doc = new PdfSharp.Pdf.PdfDocument())
            {
                AddPage(doc, image);
                doc.Save(stream, false);
            }
        }

        public void Save(Stream stream, ImageSource images, ProgressEventHandler progress)
        {
            using (var doc = new PdfSharp.Pdf.PdfDocument())
            {
                while (images.HasMoreImages())
                {
                    AtalaImage image = images.AcquireNext();
                    if (image == null) continue;
                    AddPage(doc, image);
                    images.Release(image);
                }
                if (doc.PageCount == 0) throw new InvalidOperationException("No image to save.");
                doc.Save(stream, false);
            }
        }

        private void AddPage(PdfSharp.Pdf.PdfDocument doc, AtalaImage image)
        {
            bool continuous = image.PixelFormat == PixelFormat.Pixel8bppGrayscale || image.PixelFormat == PixelFormat.Pixel24bppBgr;
            var e = new EncoderCompressionEventArgs(image, new PdfCodecCompression(continuous ? PdfCompressionType.BaselineJpeg : PdfCompressionType.FlateEncode, JpegQuality));
            if (SetEncoderCompression != null) SetEncoderCompression(this, e);
            var compression = e.Compression as PdfCodecCompression;
            bool jpeg = compression != null && (compression.Compression == PdfCompressionType.BaselineJpeg || compression.Compression == PdfCompressionType.JPX);

            var data = new MemoryStream();
            if (jpeg)
                new JpegEncoder { Quality = compression.JpegQuality > 0 ? compression.JpegQuality : JpegQuality }.Save(data, image, null);
            else
            {
                // Bilevel pages go in as 8 bit gray: the PNG reader takes that form everywhere.
                AtalaImage flat = PixelFormatUtilities.IsColorMapped(image.PixelFormat) ? image.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale) : image;
                new PngEncoder().Save(data, flat, null);
                if (!ReferenceEquals(flat, image)) flat.Dispose();
            }
            data.Position = 0;

            double dpiX = image.Resolution.X > 0 ? image.Resolution.X : 96, dpiY = image.Resolution.Y > 0 ? image.Resolution.Y : 96;
            double width = image.Width * 72.0 / dpiX, height = image.Height * 72.0 / dpiY;
            PdfSharp.Pdf.PdfPage page = doc.AddPage();
            page.Width = XUnit.FromPoint(width);
            page.Height = XUnit.FromPoint(height);
            using (XImage ximage = XImage.FromStream(data))
            using (XGraphics gfx = XGraphics.FromPdfPage(page))
                gfx.DrawImage(ximage, 0, 0, width, height);
        }
    }
}

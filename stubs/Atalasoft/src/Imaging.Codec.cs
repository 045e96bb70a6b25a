// Stands in for Atalasoft DotImage's codecs (namespace Atalasoft.Imaging.Codec): decoders and encoders
// for TIFF, JPEG, PNG, BMP and GIF doing the work with System.Drawing, the registry of decoders, and the
// compression choice an encoder asks its caller for. The other formats are only constructed or registered.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Atalasoft.Imaging.Codec
{
    public partial class ImageInfo
    {
        public int FrameCount { get; set; }
        public Size Size { get; set; }
    }

    public abstract class ImageDecoder
    {
        /// <summary>Whether the stream (read from its start) holds this decoder's format.</summary>
        public abstract bool IsValidFormat(Stream stream);
        public abstract AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress);
        public abstract ImageInfo GetImageInfo(Stream stream);

        internal static byte[] Head(Stream stream, int count)
        {
            stream.Position = 0;
            var head = new byte[count];
            int read = stream.Read(head, 0, count);
            stream.Position = 0;
            if (read < count) Array.Resize(ref head, read);
            return head;
        }

        internal static bool StartsWith(byte[] head, params byte[] magic)
        {
            if (head.Length < magic.Length) return false;
            for (int i = 0; i < magic.Length; i++) if (head[i] != magic[i]) return false;
            return true;
        }
    }

    public static partial class RegisteredDecoders
    {
        public static readonly List<ImageDecoder> Decoders = new List<ImageDecoder>
        {
            new TiffDecoder(), new JpegDecoder(), new PngDecoder(), new BmpDecoder(), new GifDecoder()
        };

        public static ImageDecoder GetDecoderFromType(Type type)
        {
            foreach (ImageDecoder d in Decoders)
                if (d.GetType() == type) return d;
            throw new ArgumentException("No decoder of type " + type.Name + " is registered.");
        }

        public static ImageDecoder GetDecoder(Stream stream)
        {
            foreach (ImageDecoder d in Decoders.ToArray())
                if (d.IsValidFormat(stream)) return d;
            throw new InvalidOperationException("No registered decoder reads this image.");
        }

        public static ImageInfo GetImageInfo(Stream stream)
        {
            return GetDecoder(stream).GetImageInfo(stream);
        }
    }

    /// <summary>The formats read by System.Drawing.</summary>
    public abstract class GdiDecoder : ImageDecoder
    {
        /// <summary>
        /// This stub never calls the progress handler, while DotImage's decoders report reading
        /// progress through it.
        /// </summary>
        public override AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress)
        {
            stream.Position = 0;
            using (var image = Image.FromStream(stream))
            {
                if (frameIndex > 0) image.SelectActiveFrame(FrameDimension.Page, frameIndex);
                AtalaImage result;
                // A copy through new Bitmap(image) would lose the 1 bit and 8 bit formats: those are read from the frame itself.
                if (IsDirect(image.PixelFormat)) result = Gdi.FromBitmap((Bitmap)image);
                else using (var bitmap = new Bitmap(image)) result = Gdi.FromBitmap(bitmap);
                result.Resolution = new Dpi(image.HorizontalResolution, image.VerticalResolution, ResolutionUnit.DotsPerInch);
                return result;
            }
        }

        private static bool IsDirect(System.Drawing.Imaging.PixelFormat format)
        {
            return format == System.Drawing.Imaging.PixelFormat.Format1bppIndexed || format == System.Drawing.Imaging.PixelFormat.Format8bppIndexed
                || format == System.Drawing.Imaging.PixelFormat.Format24bppRgb || format == System.Drawing.Imaging.PixelFormat.Format32bppArgb
                || format == System.Drawing.Imaging.PixelFormat.Format32bppRgb;
        }

        public override ImageInfo GetImageInfo(Stream stream)
        {
            stream.Position = 0;
            using (var image = Image.FromStream(stream))
            {
                int frames = 1;
                try { frames = Math.Max(1, image.GetFrameCount(FrameDimension.Page)); } catch (Exception) { }
                stream.Position = 0;
                return new ImageInfo { FrameCount = frames, Size = image.Size };
            }
        }
    }

    public partial class TiffDecoder : GdiDecoder
    {
        public override bool IsValidFormat(Stream s)
        {
            byte[] h = Head(s, 4);
            return StartsWith(h, 0x49, 0x49, 0x2A, 0x00) || StartsWith(h, 0x4D, 0x4D, 0x00, 0x2A);
        }
    }

    public class JpegDecoder : GdiDecoder
    {
        public override bool IsValidFormat(Stream s) { return StartsWith(Head(s, 3), 0xFF, 0xD8, 0xFF); }
    }

    public class PngDecoder : GdiDecoder
    {
        public override bool IsValidFormat(Stream s) { return StartsWith(Head(s, 8), 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A); }
    }

    public class BmpDecoder : GdiDecoder
    {
        public override bool IsValidFormat(Stream s) { return StartsWith(Head(s, 2), 0x42, 0x4D); }
    }

    public class GifDecoder : GdiDecoder
    {
        public override bool IsValidFormat(Stream s) { return StartsWith(Head(s, 4), 0x47, 0x49, 0x46, 0x38); }
    }

    /// <summary>A format this stand-in only registers: it recognises no stream.</summary>
    public abstract class UnsupportedDecoder : ImageDecoder
    {
        /// <summary>
        /// DotImage's decoders of these names read their formats. Here Read and GetImageInfo throw
        /// NotSupportedException, and because IsValidFormat is false, RegisteredDecoders.GetDecoder
        /// never picks one of them for a stream.
        /// </summary>
        public override bool IsValidFormat(Stream stream) { return false; }
        public override AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress) { throw new NotSupportedException(GetType().Name + " is not available."); }
        public override ImageInfo GetImageInfo(Stream stream) { throw new NotSupportedException(GetType().Name + " is not available."); }
    }

    public class PcxDecoder : UnsupportedDecoder { }
    public class TgaDecoder : UnsupportedDecoder { }
    public class WmfDecoder : UnsupportedDecoder { }
    public class EmfDecoder : UnsupportedDecoder { }
    public class PsdDecoder : UnsupportedDecoder { }
    public class WbmpDecoder : UnsupportedDecoder { }
    public class TlaDecoder : UnsupportedDecoder { }
    public class PcdDecoder : UnsupportedDecoder { }

    /// <summary>The compression an encoder uses for one image; the caller may change it in SetEncoderCompression.</summary>
    public abstract class CodecCompression { }

    public enum TiffCompression { NoCompression, CcittRle, ItuG4Fax, Lzw, Jpeg, PackBits }

    public class TiffCodecCompression : CodecCompression
    {
        public TiffCodecCompression(TiffCompression compression) { Compression = compression; }
        public TiffCompression Compression { get; set; }
        public int JpegQuality { get; set; } = 80;
    }

    public class EncoderCompressionEventArgs : EventArgs
    {
        public EncoderCompressionEventArgs(AtalaImage image, CodecCompression compression)
        {
            Image = image;
            Compression = compression;
        }

        public AtalaImage Image { get; private set; }
        public CodecCompression Compression { get; set; }
    }

    public delegate void EncoderCompressionEventHandler(object sender, EncoderCompressionEventArgs e);

    public abstract class ImageEncoder
    {
        public virtual bool IsPixelFormatSupported(PixelFormat pixelFormat)
        {
            return pixelFormat == PixelFormat.Pixel1bppIndexed || pixelFormat == PixelFormat.Pixel8bppIndexed || pixelFormat == PixelFormat.Pixel8bppGrayscale
                || pixelFormat == PixelFormat.Pixel24bppBgr || pixelFormat == PixelFormat.Pixel32bppBgra || pixelFormat == PixelFormat.Pixel32bppBgr;
        }

        public abstract void Save(Stream stream, AtalaImage image, ProgressEventHandler progress);
    }

    /// <summary>The formats written by System.Drawing.</summary>
    public abstract class GdiEncoder : ImageEncoder
    {
        internal abstract ImageFormat Format { get; }

        /// <summary>
        /// This stub ignores progress as well, while DotImage's encoders report saving progress
        /// through it.
        /// </summary>
        public override void Save(Stream stream, AtalaImage image, ProgressEventHandler progress)
        {
            using (Bitmap bitmap = Gdi.ToBitmap(image))
                bitmap.Save(stream, Format);
        }
    }

    public class JpegEncoder : GdiEncoder
    {
        public int Quality { get; set; } = 80;
        internal override ImageFormat Format { get { return ImageFormat.Jpeg; } }

        public override bool IsPixelFormatSupported(PixelFormat pixelFormat)
        {
            return pixelFormat == PixelFormat.Pixel8bppGrayscale || pixelFormat == PixelFormat.Pixel24bppBgr;
        }

        public override void Save(Stream stream, AtalaImage image, ProgressEventHandler progress)
        {
            ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
            // IsPixelFormatSupported accepts an 8 bit grayscale image, but it is widened to 24 bit
            // BGR first, so this stub writes a three-channel JPEG where DotImage writes a
            // grayscale one.
            using (Bitmap bitmap = Gdi.ToBitmap(image.PixelFormat == PixelFormat.Pixel24bppBgr ? image : image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr)))
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Math.Max(1, Math.Min(100, Quality)));
                bitmap.Save(stream, codec, parameters);
            }
        }
    }

    public class PngEncoder : GdiEncoder { internal override ImageFormat Format { get { return ImageFormat.Png; } } }
    public class BmpEncoder : GdiEncoder { internal override ImageFormat Format { get { return ImageFormat.Bmp; } } }
    public class GifEncoder : GdiEncoder { internal override ImageFormat Format { get { return ImageFormat.Gif; } } }

    /// <summary>TIFF, one page per image of a source; SetEncoderCompression chooses each page's compression.</summary>
    public class TiffEncoder : ImageEncoder
    {
        public event EncoderCompressionEventHandler SetEncoderCompression;

        public override void Save(Stream stream, AtalaImage image, ProgressEventHandler progress)
        {
            Write(stream, new[] { image });
        }

        public void Save(Stream stream, ImageSource images, ProgressEventHandler progress)
        {
            var pages = new List<AtalaImage>();
            while (images.HasMoreImages())
            {
                AtalaImage page = images.AcquireNext();
                if (page != null) pages.Add((AtalaImage)page.Clone());
                images.Release(page);
            }
            Write(stream, pages);
        }

        private void Write(Stream stream, IList<AtalaImage> pages)
        {
            if (pages.Count == 0) throw new InvalidOperationException("No image to save.");
            var compressions = new List<TiffCodecCompression>();
            foreach (AtalaImage page in pages)
            {
                var e = new EncoderCompressionEventArgs(page, new TiffCodecCompression(page.PixelFormat == PixelFormat.Pixel1bppIndexed ? TiffCompression.ItuG4Fax : TiffCompression.Lzw));
                if (SetEncoderCompression != null) SetEncoderCompression(this, e);
                compressions.Add(e.Compression as TiffCodecCompression ?? new TiffCodecCompression(TiffCompression.Lzw));
            }
            // libgdiplus cannot add frames to a TIFF: the pages are written through LibTiff.
            TiffPages.Write(stream, pages, compressions);
        }
    }

    /// <summary>A format this stand-in only constructs: saving throws.</summary>
    public abstract class UnsupportedEncoder : ImageEncoder
    {
        /// <summary>
        /// DotImage's encoders of these names write their formats, but here every Save ends in
        /// NotSupportedException before the stream is touched.
        /// </summary>
        public override void Save(Stream stream, AtalaImage image, ProgressEventHandler progress) { throw new NotSupportedException(GetType().Name + " is not available."); }
    }

    public class PcxEncoder : UnsupportedEncoder { }
    public class TgaEncoder : UnsupportedEncoder { }
    public class WmfEncoder : UnsupportedEncoder { }
    public class EmfEncoder : UnsupportedEncoder { }
    public class PsdEncoder : UnsupportedEncoder { }
    public class WbmpEncoder : UnsupportedEncoder { }
    public class TlaEncoder : UnsupportedEncoder { }

    /// <summary>Copies between AtalaImage rows and System.Drawing bitmaps.</summary>
    internal static class Gdi
    {
        public static Bitmap ToBitmap(AtalaImage image)
        {
            System.Drawing.Imaging.PixelFormat format;
            switch (image.PixelFormat)
            {
                case PixelFormat.Pixel1bppIndexed: format = System.Drawing.Imaging.PixelFormat.Format1bppIndexed; break;
                case PixelFormat.Pixel8bppIndexed:
                case PixelFormat.Pixel8bppGrayscale: format = System.Drawing.Imaging.PixelFormat.Format8bppIndexed; break;
                case PixelFormat.Pixel24bppBgr: format = System.Drawing.Imaging.PixelFormat.Format24bppRgb; break;
                case PixelFormat.Pixel32bppBgr: format = System.Drawing.Imaging.PixelFormat.Format32bppRgb; break;
                default: format = System.Drawing.Imaging.PixelFormat.Format32bppArgb; break;
            }
            var bitmap = new Bitmap(image.Width, image.Height, format);
            if (PixelFormatUtilities.IsColorMapped(image.PixelFormat) || image.PixelFormat == PixelFormat.Pixel8bppGrayscale)
            {
                ColorPalette palette = bitmap.Palette;
                Color[] colors = image.PixelFormat == PixelFormat.Pixel8bppGrayscale ? Palette.Gray(256).ToArray() : image.Palette.ToArray();
                for (int i = 0; i < colors.Length && i < palette.Entries.Length; i++) palette.Entries[i] = colors[i];
                bitmap.Palette = palette;
            }
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, format);
            try
            {
                for (int y = 0; y < image.Height; y++)
                    Marshal.Copy(image.Rows[y], 0, data.Scan0 + y * data.Stride, image.RowStride);
            }
            finally { bitmap.UnlockBits(data); }
            bitmap.SetResolution((float)image.Resolution.X, (float)image.Resolution.Y);
            return bitmap;
        }

        public static AtalaImage FromBitmap(Bitmap bitmap)
        {
            System.Drawing.Imaging.PixelFormat source = bitmap.PixelFormat;
            PixelFormat format;
            System.Drawing.Imaging.PixelFormat lockFormat = source;
            if (source == System.Drawing.Imaging.PixelFormat.Format1bppIndexed) format = PixelFormat.Pixel1bppIndexed;
            else if (source == System.Drawing.Imaging.PixelFormat.Format8bppIndexed) format = IsGrayRamp(bitmap.Palette.Entries) ? PixelFormat.Pixel8bppGrayscale : PixelFormat.Pixel8bppIndexed;
            else if (source == System.Drawing.Imaging.PixelFormat.Format24bppRgb) format = PixelFormat.Pixel24bppBgr;
            else if (source == System.Drawing.Imaging.PixelFormat.Format32bppRgb) format = PixelFormat.Pixel32bppBgr;
            else { format = PixelFormat.Pixel32bppBgra; lockFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb; }

            var image = new AtalaImage(bitmap.Width, bitmap.Height, format);
            if (PixelFormatUtilities.IsColorMapped(format)) image.Palette = new Palette(bitmap.Palette.Entries);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, lockFormat);
            try
            {
                for (int y = 0; y < bitmap.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, image.Rows[y], 0, image.RowStride);
            }
            finally { bitmap.UnlockBits(data); }
            image.Resolution = new Dpi(bitmap.HorizontalResolution, bitmap.VerticalResolution, ResolutionUnit.DotsPerInch);
            return image;
        }

        private static bool IsGrayRamp(Color[] entries)
        {
            if (entries.Length != 256) return false;
            for (int i = 0; i < 256; i++)
                if (entries[i].R != i || entries[i].G != i || entries[i].B != i) return false;
            return true;
        }

        /// <summary>The image as a PNG file's bytes.</summary>
        public static byte[] Png(AtalaImage image)
        {
            using (var ms = new MemoryStream())
            {
                new PngEncoder().Save(ms, image, null);
                return ms.ToArray();
            }
        }
    }
}

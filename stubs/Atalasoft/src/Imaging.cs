// Stands in for Atalasoft DotImage's core imaging types (namespace Atalasoft.Imaging): an image held as
// rows of pixel bytes, its pixel formats, resolution and palette, and the image sources that hand images
// out one by one. Decoding and encoding go through System.Drawing (see Imaging.Codec.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Memory;

namespace Atalasoft.Imaging
{
    /// <summary>
    /// Images keep their pixels as one byte array per row, RowStride bytes each; construction,
    /// decoding, pixel reads, format changes and cloning all work on these rows, and the file
    /// source decodes a frame anew from its file on every acquire.
    /// </summary>
    public enum PixelFormat
    {
        Pixel1bppIndexed,
        Pixel4bppIndexed,
        Pixel8bppIndexed,
        Pixel8bppGrayscale,
        Pixel16bppGrayscale,
        Pixel16bppGrayscaleAlpha,
        Pixel24bppBgr,
        Pixel32bppBgr,
        Pixel32bppBgra
    }

    public static class PixelFormatUtilities
    {
        public static int BitsPerPixel(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.Pixel1bppIndexed: return 1;
                case PixelFormat.Pixel4bppIndexed: return 4;
                case PixelFormat.Pixel8bppIndexed:
                case PixelFormat.Pixel8bppGrayscale: return 8;
                case PixelFormat.Pixel16bppGrayscale:
                case PixelFormat.Pixel16bppGrayscaleAlpha: return 16;
                case PixelFormat.Pixel24bppBgr: return 24;
                default: return 32;
            }
        }

        public static bool IsGray(PixelFormat format)
        {
            return format == PixelFormat.Pixel8bppGrayscale || format == PixelFormat.Pixel16bppGrayscale || format == PixelFormat.Pixel16bppGrayscaleAlpha;
        }

        public static bool IsColorMapped(PixelFormat format)
        {
            return format == PixelFormat.Pixel1bppIndexed || format == PixelFormat.Pixel4bppIndexed || format == PixelFormat.Pixel8bppIndexed;
        }
    }

    public enum ResolutionUnit { DotsPerInch, DotsPerCentimeter }

    public struct Dpi
    {
        public double X;
        public double Y;
        public ResolutionUnit Units;

        public Dpi(double x, double y, ResolutionUnit units)
        {
            X = x;
            Y = y;
            Units = units;
        }
    }

    public class Palette
    {
        private readonly Color[] _colors;

        public Palette(Color[] colors) { _colors = (Color[])colors.Clone(); }

        public int Count { get { return _colors.Length; } }

        public Color this[int index] { get { return _colors[index]; } }

        public Color[] ToArray() { return (Color[])_colors.Clone(); }

        internal static Palette Gray(int entries)
        {
            var c = new Color[entries];
            for (int i = 0; i < entries; i++)
            {
                int v = entries == 1 ? 0 : i * 255 / (entries - 1);
                c[i] = Color.FromArgb(v, v, v);
            }
            return new Palette(c);
        }
    }

    public delegate void ProgressEventHandler(object sender, EventArgs e);

    /// <summary>An image: Height rows of RowStride bytes each (1 bit, 8 bit index or gray, 24 bit BGR or 32 bit BGRA a pixel).</summary>
    public partial class AtalaImage : ICloneable, IDisposable
    {
        internal byte[][] Rows;
        private Palette _palette;

        public AtalaImage(int width, int height, PixelFormat pixelFormat)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("An image needs a width and a height.");
            // This stub throws for four bit indexed and both sixteen bit gray formats, unlike
            // DotImage, which creates images in them; GetChangedPixelFormat to one of these
            // formats throws here too, since it builds its result through this constructor.
            if (pixelFormat == PixelFormat.Pixel16bppGrayscale || pixelFormat == PixelFormat.Pixel16bppGrayscaleAlpha || pixelFormat == PixelFormat.Pixel4bppIndexed)
                throw new NotSupportedException("Pixel format " + pixelFormat + " is not supported.");
            Width = width;
            Height = height;
            PixelFormat = pixelFormat;
            Resolution = new Dpi(96, 96, ResolutionUnit.DotsPerInch);
            Rows = new byte[height][];
            for (int y = 0; y < height; y++) Rows[y] = new byte[RowStride];
            if (pixelFormat == PixelFormat.Pixel1bppIndexed) _palette = new Palette(new[] { Color.Black, Color.White });
            else if (pixelFormat == PixelFormat.Pixel8bppIndexed) _palette = Palette.Gray(256);
        }

        public AtalaImage(int width, int height, PixelFormat pixelFormat, Color fill)
            : this(width, height, pixelFormat)
        {
            var row = new byte[RowStride];
            for (int x = 0; x < width; x++) SetPixel(row, x, fill);
            for (int y = 0; y < height; y++) Buffer.BlockCopy(row, 0, Rows[y], 0, row.Length);
        }

        /// <summary>Reads one frame of an image file with the registered decoders.</summary>
        public AtalaImage(string fileName, int frame, ProgressEventHandler progress)
            : this(Decode(fileName, frame))
        {
        }

        public AtalaImage(Stream stream, int frame, ProgressEventHandler progress)
            : this(RegisteredDecoders.GetDecoder(stream).Read(stream, frame, progress))
        {
        }

        private AtalaImage(AtalaImage decoded)
        {
            Width = decoded.Width;
            Height = decoded.Height;
            PixelFormat = decoded.PixelFormat;
            Resolution = decoded.Resolution;
            Rows = decoded.Rows;
            _palette = decoded._palette;
        }

        /// <summary>
        /// Files are decoded with a null progress handler, so the handler given to the file
        /// constructor is ignored in this stub, whereas DotImage reports loading progress to it;
        /// only the stream constructor hands its handler on to the decoder.
        /// </summary>
        private static AtalaImage Decode(string fileName, int frame)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return RegisteredDecoders.GetDecoder(fs).Read(fs, frame, null);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public PixelFormat PixelFormat { get; private set; }
        public Dpi Resolution { get; set; }
        public int ColorDepth { get { return PixelFormatUtilities.BitsPerPixel(PixelFormat); } }
        public int RowStride { get { return (Width * ColorDepth + 7) / 8; } }
        public Palette Palette { get { return _palette; } set { _palette = value; } }
        public PixelMemory PixelMemory { get { return new PixelMemory(this); } }
        public bool IsDisposed { get { return Rows == null; } }

        public Color GetPixelColor(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height) throw new ArgumentOutOfRangeException("x, y");
            byte[] r = Rows[y];
            switch (PixelFormat)
            {
                case PixelFormat.Pixel1bppIndexed:
                    return _palette[(r[x >> 3] >> (7 - (x & 7))) & 1];
                case PixelFormat.Pixel8bppIndexed:
                    return _palette[r[x]];
                case PixelFormat.Pixel8bppGrayscale:
                    return Color.FromArgb(r[x], r[x], r[x]);
                case PixelFormat.Pixel24bppBgr:
                    return Color.FromArgb(r[x * 3 + 2], r[x * 3 + 1], r[x * 3]);
                case PixelFormat.Pixel32bppBgr:
                    return Color.FromArgb(r[x * 4 + 2], r[x * 4 + 1], r[x * 4]);
                default:
                    return Color.FromArgb(r[x * 4 + 3], r[x * 4 + 2], r[x * 4 + 1], r[x * 4]);
            }
        }

        private void SetPixel(byte[] r, int x, Color c)
        {
            switch (PixelFormat)
            {
                case PixelFormat.Pixel1bppIndexed:
                    int bit = 7 - (x & 7);
                    int index = Nearest(c);
                    r[x >> 3] = (byte)((r[x >> 3] & ~(1 << bit)) | (index << bit));
                    break;
                case PixelFormat.Pixel8bppIndexed:
                    r[x] = (byte)Nearest(c);
                    break;
                case PixelFormat.Pixel8bppGrayscale:
                    r[x] = Luminance(c.R, c.G, c.B);
                    break;
                case PixelFormat.Pixel24bppBgr:
                    r[x * 3] = c.B; r[x * 3 + 1] = c.G; r[x * 3 + 2] = c.R;
                    break;
                default:
                    r[x * 4] = c.B; r[x * 4 + 1] = c.G; r[x * 4 + 2] = c.R; r[x * 4 + 3] = PixelFormat == PixelFormat.Pixel32bppBgr ? (byte)255 : c.A;
                    break;
            }
        }

        private int Nearest(Color c)
        {
            int best = 0, bestDistance = int.MaxValue;
            for (int i = 0; i < _palette.Count; i++)
            {
                Color p = _palette[i];
                int d = (p.R - c.R) * (p.R - c.R) + (p.G - c.G) * (p.G - c.G) + (p.B - c.B) * (p.B - c.B);
                if (d < bestDistance) { bestDistance = d; best = i; }
            }
            return best;
        }

        internal static byte Luminance(int r, int g, int b)
        {
            return (byte)((r * 299 + g * 587 + b * 114 + 500) / 1000);
        }

        /// <summary>Row y as 24 bit BGR.</summary>
        internal void ReadBgr(int y, byte[] bgr)
        {
            byte[] r = Rows[y];
            switch (PixelFormat)
            {
                case PixelFormat.Pixel24bppBgr:
                    Buffer.BlockCopy(r, 0, bgr, 0, Width * 3);
                    return;
                case PixelFormat.Pixel8bppGrayscale:
                    for (int x = 0; x < Width; x++) bgr[x * 3] = bgr[x * 3 + 1] = bgr[x * 3 + 2] = r[x];
                    return;
                case PixelFormat.Pixel32bppBgr:
                case PixelFormat.Pixel32bppBgra:
                    for (int x = 0; x < Width; x++) { bgr[x * 3] = r[x * 4]; bgr[x * 3 + 1] = r[x * 4 + 1]; bgr[x * 3 + 2] = r[x * 4 + 2]; }
                    return;
                default:
                    for (int x = 0; x < Width; x++)
                    {
                        Color c = GetPixelColor(x, y);
                        bgr[x * 3] = c.B; bgr[x * 3 + 1] = c.G; bgr[x * 3 + 2] = c.R;
                    }
                    return;
            }
        }

        /// <summary>A copy in another pixel format (gray levels by luminance; 1 bit at the middle gray).</summary>
        public AtalaImage GetChangedPixelFormat(PixelFormat pixelFormat)
        {
            if (pixelFormat == PixelFormat) return (AtalaImage)Clone();
            var result = new AtalaImage(Width, Height, pixelFormat);
            result.Resolution = Resolution;
            var bgr = new byte[Width * 3];
            for (int y = 0; y < Height; y++)
            {
                ReadBgr(y, bgr);
                byte[] d = result.Rows[y];
                for (int x = 0; x < Width; x++)
                {
                    byte b = bgr[x * 3], g = bgr[x * 3 + 1], r = bgr[x * 3 + 2];
                    switch (pixelFormat)
                    {
                        case PixelFormat.Pixel1bppIndexed:
                            if (Luminance(r, g, b) >= 128) d[x >> 3] |= (byte)(0x80 >> (x & 7));
                            break;
                        case PixelFormat.Pixel8bppGrayscale:
                        case PixelFormat.Pixel8bppIndexed:
                            d[x] = Luminance(r, g, b);
                            break;
                        case PixelFormat.Pixel24bppBgr:
                            d[x * 3] = b; d[x * 3 + 1] = g; d[x * 3 + 2] = r;
                            break;
                        default:
                            d[x * 4] = b; d[x * 4 + 1] = g; d[x * 4 + 2] = r; d[x * 4 + 3] = 255;
                            break;
                    }
                }
            }
            return result;
        }

        public void Save(string fileName, ImageEncoder encoder, ProgressEventHandler progress)
        {
            if (encoder == null) throw new ArgumentNullException("encoder");
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                encoder.Save(fs, this, progress);
        }

        public object Clone()
        {
            var copy = new AtalaImage(Width, Height, PixelFormat);
            copy.Resolution = Resolution;
            copy._palette = _palette;
            for (int y = 0; y < Height; y++) Buffer.BlockCopy(Rows[y], 0, copy.Rows[y], 0, Rows[y].Length);
            return copy;
        }

        public void Dispose()
        {
            Rows = null;
        }
    }

    /// <summary>An image handed out by an image source, with what it may carry along.</summary>
    public class ImageSourceNode
    {
        public ImageSourceNode(AtalaImage image, object tag)
        {
            Image = image;
            Tag = tag;
        }

        public AtalaImage Image { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>Hands out images one after another; each acquired image is released (and disposed) by the caller.</summary>
    public abstract class ImageSource : IDisposable
    {
        private bool _disposed;

        public bool HasMoreImages() { return LowLevelHasMoreImages(); }

        public int TotalImages { get { return LowLevelTotalImages(); } }

        public AtalaImage AcquireNext()
        {
            ImageSourceNode node = LowLevelAcquireNextImage();
            return node == null ? null : node.Image;
        }

        public void Release(AtalaImage image)
        {
            if (image != null && ImmediateUnload) image.Dispose();
        }

        /// <summary>Whether a released image is disposed at once.</summary>
        public bool ImmediateUnload { get; set; } = true;

        public void Reset() { LowLevelReset(); }

        public void Flush() { }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            LowLevelDispose();
        }

        protected abstract ImageSourceNode LowLevelAcquireNextImage();
        protected abstract bool LowLevelHasMoreImages();
        protected abstract int LowLevelTotalImages();
        protected abstract void LowLevelReset();
        protected abstract void LowLevelSkipNextImage();
        protected abstract void LowLevelDispose();
        protected abstract bool LowLevelFlushOnReset();
    }

    /// <summary>An image source whose images can be reached by index.</summary>
    public abstract class RandomAccessImageSource : ImageSource
    {
        protected abstract ImageSourceNode LowLevelAcquire(int index);
    }

    /// <summary>The frames of a list of image files, in order (all frames of each file, or only the first).</summary>
    public class FileSystemImageSource : RandomAccessImageSource
    {
        private readonly List<KeyValuePair<string, int>> _frames = new List<KeyValuePair<string, int>>();
        private int _next;

        public FileSystemImageSource(string[] files, bool doAllFrames)
        {
            foreach (string file in files)
            {
                int count = 1;
                if (doAllFrames)
                {
                    using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        count = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                }
                for (int i = 0; i < count; i++) _frames.Add(new KeyValuePair<string, int>(file, i));
            }
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            if (index < 0 || index >= _frames.Count) return null;
            return new ImageSourceNode(new AtalaImage(_frames[index].Key, _frames[index].Value, null), null);
        }

        protected override ImageSourceNode LowLevelAcquireNextImage() { return LowLevelAcquire(_next++); }
        protected override bool LowLevelHasMoreImages() { return _next < _frames.Count; }
        protected override int LowLevelTotalImages() { return _frames.Count; }
        protected override void LowLevelReset() { _next = 0; }
        protected override void LowLevelSkipNextImage() { _next++; }
        protected override void LowLevelDispose() { }
        protected override bool LowLevelFlushOnReset() { return true; }
    }
}

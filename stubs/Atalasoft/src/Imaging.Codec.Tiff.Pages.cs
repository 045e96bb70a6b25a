// Stands in for the multi-page part of Atalasoft DotImage's TIFF codec: writes the pages of a TIFF file
// (each with its own compression, resolution and extra tags) through BitMiracle.LibTiff.NET, since
// libgdiplus cannot add frames to a TIFF (used by TiffEncoder and TiffFile); TiffDecoder reads the
// frames through it too, keeping bilevel and gray pages as they are.
using System;
using System.Collections.Generic;
using System.IO;
using BitMiracle.LibTiff.Classic;

namespace Atalasoft.Imaging.Codec
{
    using LibTiff = BitMiracle.LibTiff.Classic.Tiff;
    using TiffTag = BitMiracle.LibTiff.Classic.TiffTag;

    internal static class TiffPages
    {
        /// <summary>Writes the pages to the stream, one directory each; tags[i] (may be null) are extra tags of page i.</summary>
        public static void Write(Stream stream, IList<AtalaImage> pages, IList<TiffCodecCompression> compressions, IList<IEnumerable<KeyValuePair<int, byte[]>>> tags = null)
        {
            if (pages.Count == 0) throw new InvalidOperationException("No image to save.");
            var output = new MemoryStream();
            using (LibTiff tif = LibTiff.ClientOpen("out.tif", "w", output, new TiffStream()))
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    WritePage(tif, pages[i], compressions[i], i, pages.Count, tags == null ? null : tags[i]);
                    tif.WriteDirectory();
                }
                tif.Flush();
            }
            byte[] written = output.ToArray();
            stream.Write(written, 0, written.Length);
        }

        private static void WritePage(LibTiff tif, AtalaImage image, TiffCodecCompression choice, int index, int count, IEnumerable<KeyValuePair<int, byte[]>> tags)
        {
            AtalaImage page = image;
            if (image.PixelFormat == PixelFormat.Pixel32bppBgr || image.PixelFormat == PixelFormat.Pixel32bppBgra) page = image.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr);
            bool bilevel = page.PixelFormat == PixelFormat.Pixel1bppIndexed;
            bool color = page.PixelFormat == PixelFormat.Pixel24bppBgr;
            tif.SetField(TiffTag.IMAGEWIDTH, page.Width);
            tif.SetField(TiffTag.IMAGELENGTH, page.Height);
            tif.SetField(TiffTag.BITSPERSAMPLE, bilevel ? 1 : 8);
            tif.SetField(TiffTag.SAMPLESPERPIXEL, color ? 3 : 1);
            tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
            tif.SetField(TiffTag.ROWSPERSTRIP, page.Height);
            tif.SetField(TiffTag.XRESOLUTION, page.Resolution.X > 0 ? page.Resolution.X : 96);
            tif.SetField(TiffTag.YRESOLUTION, page.Resolution.Y > 0 ? page.Resolution.Y : 96);
            tif.SetField(TiffTag.RESOLUTIONUNIT, page.Resolution.Units == ResolutionUnit.DotsPerCentimeter ? ResUnit.CENTIMETER : ResUnit.INCH);
            if (count > 1)
            {
                tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                tif.SetField(TiffTag.PAGENUMBER, index, count);
            }

            Compression compression;
            switch (choice == null ? TiffCompression.Lzw : choice.Compression)
            {
                case TiffCompression.NoCompression: compression = Compression.NONE; break;
                case TiffCompression.PackBits: compression = Compression.PACKBITS; break;
                case TiffCompression.ItuG4Fax: compression = bilevel ? Compression.CCITTFAX4 : Compression.LZW; break;
                case TiffCompression.CcittRle: compression = bilevel ? Compression.CCITTRLE : Compression.LZW; break;
                case TiffCompression.Jpeg: compression = page.PixelFormat == PixelFormat.Pixel8bppIndexed || bilevel ? Compression.LZW : Compression.JPEG; break;
                default: compression = Compression.LZW; break;
            }
            tif.SetField(TiffTag.COMPRESSION, compression);
            if (compression == Compression.JPEG) tif.SetField(TiffTag.JPEGQUALITY, Math.Max(1, Math.Min(100, choice.JpegQuality)));

            Palette palette = page.Palette;
            if (bilevel)
            {
                // Bit 0 is black when the first palette entry is the darker one.
                bool zeroIsBlack = palette == null || palette.Count < 2 || Brightness(palette[0]) <= Brightness(palette[1]);
                tif.SetField(TiffTag.PHOTOMETRIC, zeroIsBlack ? Photometric.MINISBLACK : Photometric.MINISWHITE);
            }
            else if (page.PixelFormat == PixelFormat.Pixel8bppIndexed)
            {
                tif.SetField(TiffTag.PHOTOMETRIC, Photometric.PALETTE);
                ushort[] r = new ushort[256], g = new ushort[256], b = new ushort[256];
                for (int i = 0; palette != null && i < palette.Count && i < 256; i++)
                {
                    r[i] = (ushort)(palette[i].R * 257); g[i] = (ushort)(palette[i].G * 257); b[i] = (ushort)(palette[i].B * 257);
                }
                tif.SetField(TiffTag.COLORMAP, r, g, b);
            }
            else tif.SetField(TiffTag.PHOTOMETRIC, color ? (compression == Compression.JPEG ? Photometric.YCBCR : Photometric.RGB) : Photometric.MINISBLACK);
            if (color && compression == Compression.JPEG) tif.SetField(TiffTag.JPEGCOLORMODE, JpegColorMode.RGB);

            if (tags != null)
                foreach (KeyValuePair<int, byte[]> tag in tags)
                {
                    // Tags LibTiff does not know (such as the annotation tags) are written as undefined bytes.
                    if (tif.FindFieldInfo((TiffTag)tag.Key, TiffType.ANY) == null)
                        tif.MergeFieldInfo(new[] { new TiffFieldInfo((TiffTag)tag.Key, -1, -1, TiffType.UNDEFINED, FieldBit.Custom, true, true, "Tag" + tag.Key) }, 1);
                    tif.SetField((TiffTag)tag.Key, tag.Value.Length, tag.Value);
                }

            var row = new byte[page.RowStride];
            for (int y = 0; y < page.Height; y++)
            {
                Buffer.BlockCopy(page.Rows[y], 0, row, 0, row.Length);
                if (color)
                    for (int x = 0; x < page.Width; x++) { byte t = row[x * 3]; row[x * 3] = row[x * 3 + 2]; row[x * 3 + 2] = t; }
                tif.WriteScanline(row, y);
            }
            if (!ReferenceEquals(page, image)) page.Dispose();
        }

        private static int Brightness(System.Drawing.Color c) { return c.R + c.G + c.B; }
    }

    public partial class TiffDecoder
    {
        public override ImageInfo GetImageInfo(Stream stream)
        {
            using (LibTiff tif = Open(stream))
            {
                int width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt(), height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                return new ImageInfo { FrameCount = tif.NumberOfDirectories(), Size = new System.Drawing.Size(width, height), Resolution = ReadResolution(tif) };
            }
        }

        public override AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress)
        {
            using (LibTiff tif = Open(stream))
            {
                if (!tif.SetDirectory((short)frameIndex)) throw new ArgumentOutOfRangeException("frameIndex", "The TIFF has no frame " + frameIndex + ".");
                int width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt(), height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                int bits = tif.GetFieldDefaulted(TiffTag.BITSPERSAMPLE)[0].ToInt(), samples = tif.GetFieldDefaulted(TiffTag.SAMPLESPERPIXEL)[0].ToInt();
                FieldValue[] photometricField = tif.GetField(TiffTag.PHOTOMETRIC);
                Photometric photometric = photometricField == null ? Photometric.MINISWHITE : (Photometric)photometricField[0].ToInt();
                bool gray = samples == 1 && (photometric == Photometric.MINISBLACK || photometric == Photometric.MINISWHITE);
                AtalaImage image;
                if (gray && (bits == 1 || bits == 8) && !tif.IsTiled())
                {
                    image = new AtalaImage(width, height, bits == 1 ? PixelFormat.Pixel1bppIndexed : PixelFormat.Pixel8bppGrayscale);
                    for (int y = 0; y < height; y++)
                    {
                        tif.ReadScanline(image.Rows[y], y);
                        if (bits == 8 && photometric == Photometric.MINISWHITE)
                            for (int x = 0; x < width; x++) image.Rows[y][x] = (byte)(255 - image.Rows[y][x]);
                    }
                    if (bits == 1)
                        image.Palette = new Palette(photometric == Photometric.MINISWHITE
                            ? new[] { System.Drawing.Color.White, System.Drawing.Color.Black } : new[] { System.Drawing.Color.Black, System.Drawing.Color.White });
                }
                else
                {
                    // Every frame that is not an untiled 1 or 8 bit gray frame is expanded here to
                    // 24 bit BGR through LibTiff's RGBA reader. Palette frames lose their palette
                    // and any alpha is dropped. DotImage returns a palette frame as an 8 bit
                    // indexed image.
                    var raster = new int[width * height];
                    if (!tif.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT)) throw new InvalidOperationException("The TIFF frame could not be read.");
                    image = new AtalaImage(width, height, PixelFormat.Pixel24bppBgr);
                    for (int y = 0; y < height; y++)
                    {
                        byte[] row = image.Rows[y];
                        for (int x = 0; x < width; x++)
                        {
                            int v = raster[y * width + x];
                            row[x * 3] = (byte)LibTiff.GetB(v); row[x * 3 + 1] = (byte)LibTiff.GetG(v); row[x * 3 + 2] = (byte)LibTiff.GetR(v);
                        }
                    }
                }
                image.Resolution = ReadResolution(tif);
                return image;
            }
        }

        private static LibTiff Open(Stream stream)
        {
            stream.Position = 0;
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            stream.Position = 0;
            copy.Position = 0;
            LibTiff tif = LibTiff.ClientOpen("in.tif", "r", copy, new TiffStream());
            if (tif == null) throw new InvalidOperationException("Not a readable TIFF.");
            return tif;
        }

        private static Dpi ReadResolution(LibTiff tif)
        {
            FieldValue[] x = tif.GetField(TiffTag.XRESOLUTION), y = tif.GetField(TiffTag.YRESOLUTION), unit = tif.GetField(TiffTag.RESOLUTIONUNIT);
            if (x == null || y == null) return new Dpi(96, 96, ResolutionUnit.DotsPerInch);
            // Pixels per centimetre are read as the dots per inch they make.
            double perInch = unit != null && (ResUnit)unit[0].ToInt() == ResUnit.CENTIMETER ? 2.54 : 1;
            return new Dpi(x[0].ToFloat() * perInch, y[0].ToFloat() * perInch, ResolutionUnit.DotsPerInch);
        }
    }
}

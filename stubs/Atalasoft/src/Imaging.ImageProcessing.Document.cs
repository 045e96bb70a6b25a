// Stands in for Atalasoft DotImage's document commands (namespace Atalasoft.Imaging.ImageProcessing.Document):
// binarizing a page with a local threshold, and finding whether a page holds colour.
using System;
using System.Drawing;

namespace Atalasoft.Imaging.ImageProcessing.Document
{
    public enum BinarizeMethod { GlobalThreshold, BradleyLocalThreshold }

    public enum RunSpeed { Slow, Medium, Fast }

    /// <summary>Makes a 1 bit page: each pixel against the mean of the square around it (Bradley), or against the middle gray.</summary>
    public class BinarizeCommand : ImageCommand
    {
        public BinarizeCommand() : this(BinarizeMethod.GlobalThreshold) { }

        public BinarizeCommand(BinarizeMethod method) { Method = method; }

        public BinarizeMethod Method { get; set; }

        /// <summary>How far below the local mean (in percent) a pixel must be to turn black.</summary>
        public int LocalThresholdPercent { get; set; } = 15;

        public override PixelFormat[] SupportedPixelFormats { get { return new[] { PixelFormat.Pixel8bppGrayscale }; } }

        protected override void VerifyProperties(AtalaImage image) { }

        protected override AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results)
        {
            int w = source.Width, h = source.Height;
            var result = new AtalaImage(w, h, PixelFormat.Pixel1bppIndexed);
            result.Resolution = source.Resolution;
            if (Method == BinarizeMethod.GlobalThreshold)
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        if (source.Rows[y][x] >= 128) result.Rows[y][x >> 3] |= (byte)(0x80 >> (x & 7));
                return result;
            }
            var integral = new long[(w + 1) * (h + 1)];
            for (int y = 0; y < h; y++)
            {
                long rowSum = 0;
                for (int x = 0; x < w; x++)
                {
                    rowSum += source.Rows[y][x];
                    integral[(y + 1) * (w + 1) + x + 1] = integral[y * (w + 1) + x + 1] + rowSum;
                }
            }
            int half = Math.Max(1, Math.Max(w, h) / 16);
            for (int y = 0; y < h; y++)
            {
                int y0 = Math.Max(0, y - half), y1 = Math.Min(h - 1, y + half);
                for (int x = 0; x < w; x++)
                {
                    int x0 = Math.Max(0, x - half), x1 = Math.Min(w - 1, x + half);
                    long count = (long)(x1 - x0 + 1) * (y1 - y0 + 1);
                    long sum = integral[(y1 + 1) * (w + 1) + x1 + 1] - integral[y0 * (w + 1) + x1 + 1] - integral[(y1 + 1) * (w + 1) + x0] + integral[y0 * (w + 1) + x0];
                    if ((long)source.Rows[y][x] * count * 100 > sum * (100 - LocalThresholdPercent))
                        result.Rows[y][x >> 3] |= (byte)(0x80 >> (x & 7));
                }
            }
            return result;
        }
    }

    public class ColorExtractionResults : ImageResults
    {
        public bool HasColor { get; set; }
    }

    /// <summary>Finds whether a page holds colour: enough sampled pixels whose channels differ clearly.</summary>
    public class ColorExtractionCommand : ImageCommand
    {
        public bool DetectPhotos { get; set; } = true;
        public bool DetectColorMarkings { get; set; } = true;
        public RunSpeed SpeedFactor { get; set; } = RunSpeed.Medium;

        public override PixelFormat[] SupportedPixelFormats
        {
            get { return new[] { PixelFormat.Pixel8bppGrayscale, PixelFormat.Pixel8bppIndexed, PixelFormat.Pixel24bppBgr, PixelFormat.Pixel32bppBgr, PixelFormat.Pixel32bppBgra }; }
        }

        protected override void VerifyProperties(AtalaImage image) { }

        protected override AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results)
        {
            int step = SpeedFactor == RunSpeed.Slow ? 1 : SpeedFactor == RunSpeed.Medium ? 2 : 4;
            long sampled = 0, colored = 0;
            if (source.PixelFormat != PixelFormat.Pixel8bppGrayscale)
            {
                for (int y = 0; y < source.Height; y += step)
                    for (int x = 0; x < source.Width; x += step)
                    {
                        Color c = source.GetPixelColor(x, y);
                        int spread = Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B));
                        sampled++;
                        if (spread > 48) colored++;
                    }
            }
            // A colour marking is a small share of the page; a photograph a large one.
            double share = sampled == 0 ? 0 : (double)colored / sampled;
            bool hasColor = (DetectColorMarkings && share > 0.0005) || (DetectPhotos && share > 0.05);
            results = new ColorExtractionResults { HasColor = hasColor };
            return null;
        }
    }
}

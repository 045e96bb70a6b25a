using System;
using Atalasoft.Imaging;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.Memory;

namespace Simple.OCR.FineReader
{
    /// <summary>Turns dark, halftoned pages into black-on-white copies for recognition.</summary>
    public static class DarkBackgroundCleaner
    {
        /// <summary>Any page whose paper is darker than this is considered.</summary>
        public const int DarkBackgroundLevel = 160;

        /// <summary>Beyond this the cleanup is skipped rather than risked.</summary>
        public const long MaxPixels = 40000000;

        const int ThumbnailWidth = 256;

        /// <summary>Minimum variation between neighbouring columns for a dark page to count as halftoned.</summary>
        public const double MinHalftoneTexture = 16;

        /// <summary>The smallest share of ink that still reads as a page of print once cleaned.</summary>
        public const double MinInkShare = 0.001;

        /// <summary>Beyond this share of ink the page is taken for a graphic and left as it is.</summary>
        public const double MaxInkShare = 0.15;

        /// <summary>The median grey level of the page, or <c>-1</c> if the page cannot be assessed.</summary>
        public static int BackgroundLevel(AtalaImage img)
        {
            // Pages under 64 pixels on either side are not assessed.
            if (img == null || img.Width < 64 || img.Height < 64) return -1;
            AtalaImage small = null, gray = null;
            try
            {
                int w = Math.Min(ThumbnailWidth, img.Width);
                // Aspect is kept, with height at least 1. The product is taken as long so a tall
                // page cannot overflow: 2550x3300 gives 256x331.
                int h = Math.Max(1, (int)((long)img.Height * w / img.Width));
                small = new ResampleCommand(new System.Drawing.Size(w, h)).Apply(img).Image;
                gray = small.PixelFormat == PixelFormat.Pixel8bppGrayscale ? small : small.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale);

                var hist = new int[256];
                using (PixelAccessor p = gray.PixelMemory.AcquirePixelAccessor())
                {
                    // Sized to the stride because scanlines can be padded; only the first Width
                    // bytes are counted.
                    byte[] row = new byte[gray.RowStride];
                    for (int y = 0; y < gray.Height; y++)
                    {
                        p.GetReadOnlyScanline(y, row);
                        for (int x = 0; x < gray.Width; x++) hist[row[x]]++;
                    }
                }
                return Percentile(hist, gray.Width * gray.Height, 0.5);
            }
            catch { return -1; }
            finally
            {
                // Only the intermediates are disposed, never the caller's image. gray may be the
                // same object as small.
                if (gray != null && gray != small) gray.Dispose();
                if (small != null && small != img) small.Dispose();
            }
        }

        /// <summary>Whether a cleanup attempt is worth making on this page at all.</summary>
        public static bool NeedsCleaning(AtalaImage img)
        {
            int level = BackgroundLevel(img);
            return level >= 0 && level < DarkBackgroundLevel;
        }

        /// <summary>Returns a black-on-white copy, or <c>null</c> if the page is left to be read as it is.</summary>
        /// <remarks>
        /// The caller owns the returned image and disposes it. The source image is not modified.
        /// </remarks>
        public static AtalaImage CleanForRecognition(AtalaImage img)
        {
            Assessment assessment;
            return CleanForRecognition(img, out assessment);
        }

        /// <summary>As <see cref="CleanForRecognition(AtalaImage)"/>, and reports what was found, so a borderline page can be explained rather than guessed at.</summary>
        public static AtalaImage CleanForRecognition(AtalaImage img, out Assessment assessment)
        {
            assessment = new Assessment();
            assessment.BackgroundLevel = BackgroundLevel(img);
            // A page that could not be assessed, or is light enough, returns null with Declined
            // left unset.
            if (assessment.BackgroundLevel < 0 || assessment.BackgroundLevel >= DarkBackgroundLevel)
                return null;
            // Widened to long before multiplying. ReadGray and the blur each then need one byte
            // per pixel.
            if ((long)img.Width * img.Height > MaxPixels)
            {
                assessment.Declined = "page too large";
                return null;
            }
            // Any failure becomes the Declined reason, and the page is left as it is.
            try { return Clean(img, assessment); }
            catch (Exception ex) { assessment.Declined = ex.Message; return null; }
        }

        /// <summary>What was found about a page, and why it was or was not cleaned.</summary>
        public sealed class Assessment
        {
            /// <summary>
            /// -1 means the step was never reached.
            /// </summary>
            public int BackgroundLevel = -1;
            public double Texture = -1;
            public double InkShare = -1;
            public string Declined;

            public bool WasDark { get { return BackgroundLevel >= 0 && BackgroundLevel < DarkBackgroundLevel; } }

            public override string ToString()
            {
                return string.Format("background {0}, halftone texture {1:0.0}, ink {2:0.0%}{3}",
                    BackgroundLevel, Texture, InkShare < 0 ? 0 : InkShare,
                    Declined == null ? "" : " - left as it is: " + Declined);
            }
        }

        static AtalaImage Clean(AtalaImage img, Assessment assessment)
        {
            int w = img.Width, h = img.Height;
            byte[] px = ReadGray(img);

            // Only a halftoned dark page is cleaned.
            assessment.Texture = HalftoneTexture(px, w, h);
            if (assessment.Texture < MinHalftoneTexture)
            {
                assessment.Declined = "dark but not a halftone (a photograph or shading)";
                return null;
            }

            // Blur the halftone screen away. The blur scales with the resolution, so a low-resolution
            // source is blurred less rather than turned to grey fog.
            double dpi = img.Resolution.X > 0 ? img.Resolution.X : 300;
            // A radius of 2 at 300 dpi, 4 at 600, and 1 at 150 or below. A missing resolution is
            // taken as 300.
            int radius = Math.Max(1, (int)Math.Round(2 * dpi / 300));
            var blur = new byte[px.Length];
            // Three box passes approximate a Gaussian blur. Each pass runs rows into blur and
            // columns back into px, so the result always ends in px.
            for (int pass = 0; pass < 3; pass++)
            {
                BoxBlurRows(px, blur, w, h, radius);
                BoxBlurColumns(blur, px, w, h, radius);
            }
            blur = null;

            // The paper level around each pixel: the mean of 16 pixel cells, median-filtered so dark
            // rules and bands do not drag it down, then interpolated between cells.
            int cell = 16;
            // At least one cell on each axis; the last row and column of cells take any remainder.
            int cw = Math.Max(1, w / cell), ch = Math.Max(1, h / cell);
            float[] paper = MedianFilter(CellAverages(px, w, h, cell, cw, ch), cw, ch, 3);

            var hist = new int[256];
            for (int y = 0; y < h; y++)
            {
                // Cell centres lie at (i + 0.5) * cell. Pixels outside the outermost centres are
                // clamped to them, not extrapolated.
                float fy = Math.Max(0f, Math.Min(ch - 1f, (y + 0.5f) / cell - 0.5f));
                int y0 = (int)fy, y1 = Math.Min(ch - 1, y0 + 1);
                float wy = fy - y0;
                int row = y * w;
                for (int x = 0; x < w; x++)
                {
                    float fx = Math.Max(0f, Math.Min(cw - 1f, (x + 0.5f) / cell - 0.5f));
                    int x0 = (int)fx, x1 = Math.Min(cw - 1, x0 + 1);
                    float wx = fx - x0;
                    float bg = (paper[y0 * cw + x0] * (1 - wx) + paper[y0 * cw + x1] * wx) * (1 - wy)
                             + (paper[y1 * cw + x0] * (1 - wx) + paper[y1 * cw + x1] * wx) * wy;

                    // Divide by the local paper level so the paper comes out white.
                    int v = (int)(px[row + x] * 255f / Math.Max(bg, 1f));
                    if (v > 255) v = 255;
                    px[row + x] = (byte)v;
                    hist[v]++;
                }
            }

            int threshold = Otsu(hist);
            long ink = 0;
            // Ink is every level up to and including the threshold, matching the "> threshold"
            // test that writes white below.
            for (int i = 0; i <= threshold; i++) ink += hist[i];
            assessment.InkShare = (double)ink / px.Length;

            // Nothing left to read once cleaned: a photograph, or genuinely light print on dark stock.
            if (assessment.InkShare < MinInkShare)
            {
                assessment.Declined = "nothing left to read once cleaned (light print on a dark page)";
                return null;
            }
            // Dark ground that stays mostly dark is a graphic, not print. It is left as it is.
            if (assessment.InkShare > MaxInkShare)
            {
                assessment.Declined = "too much left dark once cleaned to be a page of print";
                return null;
            }

            // Still 8-bit grey, but holding only 0 and 255.
            AtalaImage bilevel = new AtalaImage(w, h, PixelFormat.Pixel8bppGrayscale);
            try
            {
                using (PixelAccessor p = bilevel.PixelMemory.AcquirePixelAccessor())
                    for (int y = 0; y < h; y++)
                    {
                        // Each acquired scanline is released before the next row is taken.
                        byte[] rw = p.AcquireScanline(y);
                        int row = y * w;
                        for (int x = 0; x < w; x++)
                            rw[x] = px[row + x] > threshold ? (byte)255 : (byte)0;
                        p.ReleaseScanline();
                    }
                // The resolution is copied so later steps see the same dpi as the source.
                bilevel.Resolution = img.Resolution;
                return bilevel;
            }
            catch { bilevel.Dispose(); throw; }
        }

        /// <summary>Mean deviation of each pixel from the 7 pixel mean around it, along every fourth row: high for a halftone screen, low for a photograph or gradient.</summary>
        static double HalftoneTexture(byte[] px, int w, int h)
        {
            long sum = 0, count = 0;
            int step = 4, half = 3;
            for (int y = 0; y < h; y += step)
            {
                int row = y * w;
                int left = 0;
                // The window starts over the first 7 pixels, centred on x = half. Rows narrower
                // than 7 add nothing.
                for (int x = 0; x < Math.Min(w, 2 * half + 1); x++) left += px[row + x];
                for (int x = half; x + half + 1 < w; x++)
                {
                    // The pixel is scaled by 7 rather than the sum divided, so this stays integer.
                    // The division by 7 comes at the end.
                    sum += Math.Abs(px[row + x] * (2 * half + 1) - left);
                    count++;
                    left += px[row + x + half + 1] - px[row + x - half];
                }
            }
            // No usable rows give 0, which is below MinHalftoneTexture, so such a page is
            // declined.
            return count == 0 ? 0 : (double)sum / count / (2 * half + 1);
        }

        static byte[] ReadGray(AtalaImage img)
        {
            AtalaImage src = img.PixelFormat == PixelFormat.Pixel8bppGrayscale ? img
                : img.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale);
            try
            {
                int w = src.Width, h = src.Height;
                var px = new byte[w * h];
                byte[] row = new byte[src.RowStride];
                using (PixelAccessor acc = src.PixelMemory.AcquirePixelAccessor())
                {
                    for (int y = 0; y < h; y++)
                    {
                        acc.GetReadOnlyScanline(y, row);
                        // Only Width bytes per row are copied, which drops the stride padding.
                        Buffer.BlockCopy(row, 0, px, y * w, w);
                    }
                }
                return px;
            }
            finally { if (!ReferenceEquals(src, img)) src.Dispose(); }
        }

        static void BoxBlurRows(byte[] src, byte[] dst, int w, int h, int r)
        {
            for (int y = 0; y < h; y++)
            {
                int row = y * w, sum = 0;
                // Indices beyond the edges are clamped, so edge pixels are repeated rather than
                // treated as zero.
                for (int x = -r; x <= r; x++) sum += src[row + Clamp(x, w)];
                for (int x = 0; x < w; x++)
                {
                    dst[row + x] = (byte)(sum / (2 * r + 1));
                    sum += src[row + Clamp(x + r + 1, w)] - src[row + Clamp(x - r, w)];
                }
            }
        }

        static void BoxBlurColumns(byte[] src, byte[] dst, int w, int h, int r)
        {
            for (int x = 0; x < w; x++)
            {
                int sum = 0;
                for (int y = -r; y <= r; y++) sum += src[Clamp(y, h) * w + x];
                for (int y = 0; y < h; y++)
                {
                    dst[y * w + x] = (byte)(sum / (2 * r + 1));
                    sum += src[Clamp(y + r + 1, h) * w + x] - src[Clamp(y - r, h) * w + x];
                }
            }
        }

        static int Clamp(int i, int n) { return i < 0 ? 0 : (i >= n ? n - 1 : i); }

        /// <summary>The mean of each <paramref name="cell"/> pixel cell, for a median filter to sit over.</summary>
        static float[] CellAverages(byte[] px, int w, int h, int cell, int cw, int ch)
        {
            var sum = new long[cw * ch];
            var count = new int[cw * ch];
            for (int y = 0; y < h; y++)
            {
                // A width of 1000 gives 62 cells; the last takes 24 columns.
                int cy = Math.Min(ch - 1, y / cell);
                int row = y * w;
                for (int x = 0; x < w; x++)
                {
                    int i = cy * cw + Math.Min(cw - 1, x / cell);
                    sum[i] += px[row + x];
                    count[i]++;
                }
            }
            var paper = new float[cw * ch];
            for (int i = 0; i < paper.Length; i++)
                paper[i] = count[i] > 0 ? (float)sum[i] / count[i] : 255f;
            return paper;
        }

        /// <summary>A median filter, so that a dark band does not drag the paper down beyond its own width.</summary>
        static float[] MedianFilter(float[] src, int w, int h, int r)
        {
            var dst = new float[src.Length];
            var n = new float[(2 * r + 1) * (2 * r + 1)];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int k = 0;
                    for (int dy = -r; dy <= r; dy++)
                        for (int dx = -r; dx <= r; dx++)
                            n[k++] = src[Clamp(y + dy, h) * w + Clamp(x + dx, w)];
                    Array.Sort(n, 0, k);
                    // With r = 3 there are 49 values, and the median sits at index 24.
                    dst[y * w + x] = n[k / 2];
                }
            return dst;
        }

        /// <summary>Otsu's threshold: the grey that best separates dark from light, where a fixed cut would lose strokes or paper.</summary>
        static int Otsu(int[] hist)
        {
            long total = 0;
            double sum = 0;
            for (int i = 0; i < 256; i++) { total += hist[i]; sum += i * (double)hist[i]; }
            double sumB = 0;
            long wB = 0;
            double best = -1;
            // 127 is kept when every pixel shares one level, because the loop stops before scoring
            // any split.
            int level = 127;
            for (int t = 0; t < 256; t++)
            {
                wB += hist[t];
                if (wB == 0) continue;
                long wF = total - wB;
                if (wF == 0) break;
                sumB += t * (double)hist[t];
                double mB = sumB / wB, mF = (sum - sumB) / wF;
                // The between-class variance, up to a constant factor; the maximum marks the best
                // split.
                double v = (double)wB * wF * (mB - mF) * (mB - mF);
                if (v > best) { best = v; level = t; }
            }
            return level;
        }

        static int Percentile(int[] hist, int count, double fraction)
        {
            // The first level at which the running count passes the target. For 100 pixels at 0.5
            // this is the level holding the 51st pixel.
            long target = (long)(count * fraction), seen = 0;
            for (int i = 0; i < 256; i++)
            {
                seen += hist[i];
                if (seen > target) return i;
            }
            return 255;
        }
    }
}

// Stands in for Atalasoft DotImage's document clean-up commands (namespace Atalasoft.Imaging.ImageProcessing.Document):
// speck removal, black border removal and hole punch removal are done on the pixels here (dark blobs of the page, found
// as connected areas, turned white); deskew hands the page on to ImageMagick (`convert -deskew`, Debian's imagemagick).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging
{
    public partial class AtalaImage
    {
        /// <summary>Paints pixel (x, y) white, in whatever format the image has.</summary>
        internal void Whiten(int x, int y) { SetPixel(Rows[y], x, Color.White); }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Document
{
    /// <summary>A connected area of dark pixels (8 neighbours) and its bounds.</summary>
    internal class DarkBlob
    {
        public int Count, Left = int.MaxValue, Top = int.MaxValue, Right, Bottom;
        public bool TouchesEdge;
        public int Width { get { return Right - Left + 1; } }
        public int Height { get { return Bottom - Top + 1; } }
    }

    /// <summary>The clean-up commands that whiten chosen dark blobs of a copy of the page.</summary>
    public abstract class BlobCleanUpCommand : ImageCommand
    {
        public override PixelFormat[] SupportedPixelFormats { get { return null; } }

        protected override void VerifyProperties(AtalaImage image) { }

        /// <summary>Whether the blob goes, on a page of this size and resolution (dots per inch).</summary>
        internal abstract bool Removes(DarkBlob blob, int width, int height, double dpi);

        protected override AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results)
        {
            int w = source.Width, h = source.Height;
            double dpi = source.Resolution.X > 0 ? source.Resolution.X * (source.Resolution.Units == ResolutionUnit.DotsPerCentimeter ? 2.54 : 1) : 200;
            var labels = new int[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = source.GetPixelColor(x, y);
                    labels[y * w + x] = AtalaImage.Luminance(c.R, c.G, c.B) < 128 ? -1 : 0;
                }
            var blobs = new List<DarkBlob> { null };
            var stack = new Stack<int>();
            for (int start = 0; start < labels.Length; start++)
            {
                if (labels[start] != -1) continue;
                var blob = new DarkBlob();
                blobs.Add(blob);
                labels[start] = blobs.Count - 1;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int p = stack.Pop(), px = p % w, py = p / w;
                    blob.Count++;
                    blob.Left = Math.Min(blob.Left, px); blob.Right = Math.Max(blob.Right, px);
                    blob.Top = Math.Min(blob.Top, py); blob.Bottom = Math.Max(blob.Bottom, py);
                    if (px == 0 || py == 0 || px == w - 1 || py == h - 1) blob.TouchesEdge = true;
                    for (int ny = Math.Max(0, py - 1); ny <= Math.Min(h - 1, py + 1); ny++)
                        for (int nx = Math.Max(0, px - 1); nx <= Math.Min(w - 1, px + 1); nx++)
                            if (labels[ny * w + nx] == -1) { labels[ny * w + nx] = blobs.Count - 1; stack.Push(ny * w + nx); }
                }
            }
            var result = (AtalaImage)source.Clone();
            var removed = new bool[blobs.Count];
            for (int i = 1; i < blobs.Count; i++) removed[i] = Removes(blobs[i], w, h, dpi);
            for (int p = 0; p < labels.Length; p++)
                if (labels[p] > 0 && removed[labels[p]]) result.Whiten(p % w, p / w);
            return result;
        }
    }

    /// <summary>Removes specks: dark blobs no larger than SpeckSize pixels each way (by default 1/100 inch, at least 2 pixels).</summary>
    public class DocumentDespeckleCommand : BlobCleanUpCommand
    {
        public int SpeckSize { get; set; }

        internal override bool Removes(DarkBlob blob, int width, int height, double dpi)
        {
            int size = SpeckSize > 0 ? SpeckSize : Math.Max(2, (int)Math.Round(dpi / 100));
            return blob.Width <= size && blob.Height <= size;
        }
    }

    /// <summary>Removes the black border a scanner leaves: dark blobs that touch the page's edge and run along at least half of it.</summary>
    public class BorderRemovalCommand : BlobCleanUpCommand
    {
        internal override bool Removes(DarkBlob blob, int width, int height, double dpi)
        {
            return blob.TouchesEdge && (blob.Width * 2 >= width || blob.Height * 2 >= height);
        }
    }

    /// <summary>
    /// Removes punch holes: solid, round or square dark blobs of 0.15 to 0.5 inch whose centre lies within MarginInches
    /// of an edge of the page.
    /// </summary>
    public class HolePunchRemovalCommand : BlobCleanUpCommand
    {
        public double MarginInches { get; set; } = 1.0;

        internal override bool Removes(DarkBlob blob, int width, int height, double dpi)
        {
            double min = 0.15 * dpi, max = 0.5 * dpi, margin = MarginInches * dpi;
            if (blob.TouchesEdge || blob.Width < min || blob.Height < min || blob.Width > max || blob.Height > max) return false;
            if (blob.Width * 10 < blob.Height * 7 || blob.Height * 10 < blob.Width * 7) return false;
            if (blob.Count * 10 < blob.Width * blob.Height * 6) return false;
            double cx = (blob.Left + blob.Right) / 2.0, cy = (blob.Top + blob.Bottom) / 2.0;
            return cx < margin || cy < margin || width - cx < margin || height - cy < margin;
        }
    }

    /// <summary>Straightens a skewed page (by ImageMagick's deskew); the page keeps its size, format and resolution.</summary>
    public class AutoDeskewCommand : ImageCommand
    {
        public override PixelFormat[] SupportedPixelFormats { get { return null; } }

        protected override void VerifyProperties(AtalaImage image) { }

        protected override AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results)
        {
            string folder = Path.Combine(Path.GetTempPath(), "deskew-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string input = Path.Combine(folder, "in.png"), output = Path.Combine(folder, "out.png");
                using (var color = source.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr)) color.Save(input, new PngEncoder(), null);
                var psi = new ProcessStartInfo("convert", string.Format("\"{0}\" -background white -deskew 40% +repage -gravity center -extent {1}x{2} \"{3}\"", input, source.Width, source.Height, output))
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (Process p = Process.Start(psi))
                {
                    string err = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException("convert: " + err.Trim());
                }
                AtalaImage straight;
                using (var png = new MemoryStream(File.ReadAllBytes(output)))
                using (AtalaImage read = new PngDecoder().Read(png, 0, null))
                    straight = read.GetChangedPixelFormat(source.PixelFormat);
                straight.Resolution = source.Resolution;
                return straight;
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (Exception) { }
            }
        }
    }
}

// Stands in for Atalasoft DotImage's image commands (namespace Atalasoft.Imaging.ImageProcessing): the command base
// that checks the pixel format and runs a command, and resampling done with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging.ImageProcessing
{
    public class ImageResults
    {
        public AtalaImage Image { get; set; }
    }

    public abstract class ImageCommand
    {
        /// <summary>Lets Apply change an unsupported image to 24 bit colour first rather than refuse it.</summary>
        public bool ApplyToAnyPixelFormat { get; set; }

        /// <summary>The work done so far in percent, while Apply runs.</summary>
        public int Progress { get; protected set; }

        /// <summary>The formats the command works on; null means any.</summary>
        public abstract PixelFormat[] SupportedPixelFormats { get; }

        public bool IsPixelFormatSupported(PixelFormat pixelFormat)
        {
            PixelFormat[] formats = SupportedPixelFormats;
            return formats == null || Array.IndexOf(formats, pixelFormat) >= 0;
        }

        public virtual ImageResults Apply(AtalaImage image)
        {
            if (image == null) throw new ArgumentNullException("image");
            AtalaImage source = image;
            if (!IsPixelFormatSupported(image.PixelFormat))
            {
                if (!ApplyToAnyPixelFormat) throw new ArgumentException("The command does not support pixel format " + image.PixelFormat + ".");
                source = image.GetChangedPixelFormat(IsPixelFormatSupported(PixelFormat.Pixel24bppBgr) ? PixelFormat.Pixel24bppBgr : SupportedPixelFormats[0]);
            }
            VerifyProperties(source);
            var results = new ImageResults();
            Progress = 0;
            AtalaImage dest = PerformActualCommand(source, null, new Rectangle(0, 0, source.Width, source.Height), ref results);
            Progress = 100;
            results.Image = dest;
            if (!ReferenceEquals(source, image) && !ReferenceEquals(source, dest)) source.Dispose();
            return results;
        }

        protected abstract void VerifyProperties(AtalaImage image);

        protected abstract AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results);
    }

    /// <summary>Scales an image to a new size (bicubic); 1 bit images come out as 8 bit gray.</summary>
    public class ResampleCommand : ImageCommand
    {
        public ResampleCommand(Size destSize) { DestSize = destSize; }

        public Size DestSize { get; set; }

        public override PixelFormat[] SupportedPixelFormats { get { return null; } }

        protected override void VerifyProperties(AtalaImage image)
        {
            if (DestSize.Width <= 0 || DestSize.Height <= 0) throw new ArgumentException("The new size must not be empty.");
        }

        protected override AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results)
        {
            AtalaImage color = source.PixelFormat == PixelFormat.Pixel24bppBgr ? source : source.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr);
            AtalaImage scaled;
            using (Bitmap from = Gdi.ToBitmap(color))
            using (var to = new Bitmap(DestSize.Width, DestSize.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(to))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    using (var attributes = new System.Drawing.Imaging.ImageAttributes())
                    {
                        attributes.SetWrapMode(WrapMode.TileFlipXY);
                        g.DrawImage(from, new Rectangle(0, 0, DestSize.Width, DestSize.Height), 0, 0, from.Width, from.Height, GraphicsUnit.Pixel, attributes);
                    }
                }
                scaled = Gdi.FromBitmap(to);
            }
            if (!ReferenceEquals(color, source)) color.Dispose();
            scaled.Resolution = new Dpi(source.Resolution.X * DestSize.Width / source.Width, source.Resolution.Y * DestSize.Height / source.Height, source.Resolution.Units);
            bool gray = PixelFormatUtilities.IsGray(source.PixelFormat) || source.PixelFormat == PixelFormat.Pixel1bppIndexed;
            if (!gray) return scaled;
            AtalaImage result = scaled.GetChangedPixelFormat(PixelFormat.Pixel8bppGrayscale);
            scaled.Dispose();
            return result;
        }
    }
}

// Stands in for the members of Atalasoft DotImage's images and codecs that 006's viewers call
// (namespaces Atalasoft.Imaging, .Codec): an empty image, the size of an image, one frame of
// a stream, the information of one frame, the TIFF tags of a frame (read with LibTiff.NET), and a
// list of the frames of a file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Tiff;

namespace Atalasoft.Imaging
{
    public partial class AtalaImage
    {
        /// <summary>An empty 1 x 1 white image.</summary>
        public AtalaImage() : this(1, 1, PixelFormat.Pixel24bppBgr, Color.White) { }

        public AtalaImage(Stream stream, int frame) : this(stream, frame, null) { }

        public Size Size { get { return new Size(Width, Height); } }

        /// <summary>The image as a System.Drawing bitmap, for display.</summary>
        public Bitmap ToBitmap() { return Gdi.ToBitmap(this); }
    }

    /// <summary>The frames of one image file, each read when asked for.</summary>
    public class ImageCollection : List<string>
    {
        public ImageCollection(string fileName)
        {
            FileName = fileName;
            int frames;
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                frames = RegisteredDecoders.GetImageInfo(fs).FrameCount;
            for (int i = 0; i < frames; i++) Add(fileName);
        }

        public string FileName { get; }

        public AtalaImage GetImage(int frame) { return new AtalaImage(FileName, frame, null); }
    }
}

namespace Atalasoft.Imaging.Codec
{
    public partial class ImageInfo
    {
        public Dpi Resolution { get; set; } = new Dpi(96, 96, ResolutionUnit.DotsPerInch);
    }

    public static partial class RegisteredDecoders
    {
        /// <summary>The information of one frame: its size and resolution.</summary>
        public static ImageInfo GetImageInfo(Stream stream, int frame)
        {
            var info = GetImageInfo(stream);
            using (var image = new AtalaImage(stream, frame, null))
            {
                info.Size = image.Size;
                info.Resolution = image.Resolution;
            }
            stream.Position = 0;
            return info;
        }
    }

    public partial class TiffDecoder
    {
        /// <summary>The tag of the frame, or null when the frame has none.</summary>
        public static TiffTag GetTiffTag(int tagId, Stream stream, int frame)
        {
            var data = TiffTags.Read(stream, frame, tagId);
            return data == null ? null : new TiffTag((TiffTagID)tagId, data, TiffTagDataType.Byte);
        }
    }
}

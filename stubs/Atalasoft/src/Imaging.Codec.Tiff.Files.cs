// Stands in for Atalasoft DotImage's TIFF files and tags (namespace Atalasoft.Imaging.Codec.Tiff) as
// 006's AnnoViewer calls them: a TIFF opened to replace a tag of one page and saved again, the pages
// of a TIFF reordered, a tag of a page. Pages are read and written with System.Drawing, which keeps
// the tags it knows and writes the replaced ones as property items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Atalasoft.Imaging.Codec.Tiff
{
    public enum TiffTagID { XmpData = 700, WangAnnotation = 32932 }

    public enum TiffTagDataType { Byte = 1, Ascii = 2, Short = 3, Long = 4, Rational = 5, Undefined = 7 }

    public class TiffTag
    {
        public TiffTag(TiffTagID id, object data, TiffTagDataType type)
        {
            ID = id; Data = data; DataType = type;
        }

        public TiffTagID ID { get; }
        public object Data { get; }
        public TiffTagDataType DataType { get; }
    }

    /// <summary>One page of a TIFF file: its image and the tags to write with it.</summary>
    public class TiffDirectory
    {
        internal Bitmap Page;
        internal readonly Dictionary<int, TiffTag> Tags = new Dictionary<int, TiffTag>();

        internal TiffDirectory(Bitmap page) { Page = page; }

        public TiffDirectory(AtalaImage image, ImageEncoder encoder) { Page = image.ToBitmap(); }
    }

    /// <summary>The pages of a TIFF file, read from a stream and saved to another.</summary>
    public class TiffFile
    {
        public List<TiffDirectory> Images { get; } = new List<TiffDirectory>();

        public void Read(Stream stream)
        {
            Images.Clear();
            stream.Position = 0;
            using (var image = Image.FromStream(stream, false, false))
            {
                int frames = 1;
                try { frames = Math.Max(1, image.GetFrameCount(FrameDimension.Page)); } catch (Exception) { }
                for (int i = 0; i < frames; i++)
                {
                    image.SelectActiveFrame(FrameDimension.Page, i);
                    var page = new Bitmap(image);
                    foreach (var item in image.PropertyItems)
                    {
                        try { page.SetPropertyItem(item); } catch (Exception) { }
                    }
                    Images.Add(new TiffDirectory(page));
                }
            }
        }

        public void Save(Stream stream)
        {
            var codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.MimeType == "image/tiff");
            Bitmap first = null;
            for (int i = 0; i < Images.Count; i++)
            {
                var page = Images[i].Page;
                foreach (var tag in Images[i].Tags.Values) SetTag(page, tag);
                var p = new EncoderParameters(1);
                if (i == 0)
                {
                    first = page;
                    p.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)(Images.Count > 1 ? EncoderValue.MultiFrame : EncoderValue.LastFrame));
                    first.Save(stream, codec, p);
                }
                else
                {
                    p.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                    first.SaveAdd(page, p);
                }
            }
            if (first != null && Images.Count > 1)
            {
                var flush = new EncoderParameters(1);
                flush.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                first.SaveAdd(flush);
            }
        }

        internal static void SetTag(Bitmap page, TiffTag tag)
        {
            var item = (PropertyItem)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PropertyItem));
            var bytes = tag.Data as byte[] ?? System.Text.Encoding.ASCII.GetBytes(Convert.ToString(tag.Data));
            item.Id = (int)tag.ID;
            item.Type = (short)tag.DataType;
            item.Len = bytes.Length;
            item.Value = bytes;
            page.SetPropertyItem(item);
        }
    }

    /// <summary>A TIFF file kept open to replace tags of its pages and be saved again.</summary>
    public class UpdateableTiffFile : IDisposable
    {
        private readonly TiffFile _file = new TiffFile();

        public UpdateableTiffFile(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) _file.Read(fs);
        }

        public void ReplaceTiffTag(int page, TiffTag tag)
        {
            _file.Images[page].Tags[(int)tag.ID] = tag;
        }

        public void Save(string fileName)
        {
            var temp = fileName + ".tmp";
            using (var fs = new FileStream(temp, FileMode.Create, FileAccess.Write)) _file.Save(fs);
            File.Copy(temp, fileName, true);
            File.Delete(temp);
        }

        public void Dispose()
        {
            foreach (var d in _file.Images) d.Page.Dispose();
            _file.Images.Clear();
        }
    }
}

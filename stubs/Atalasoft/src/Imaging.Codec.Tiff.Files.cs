// Stands in for Atalasoft DotImage's TIFF files and tags (namespace Atalasoft.Imaging.Codec.Tiff) as
// 006's AnnoViewer calls them: a TIFF opened to replace a tag of one page and saved again, the pages
// of a TIFF reordered, a tag of a page. Pages are read by TiffDecoder and written by TiffPages with
// their annotation tags (XMP 700, Wang 32932); tags are read, and replaced in a file in place with its
// images untouched, by BitMiracle.LibTiff.NET.
using System;
using System.Collections.Generic;
using System.IO;
using LT = BitMiracle.LibTiff.Classic;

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
        internal AtalaImage Page;
        internal readonly Dictionary<int, TiffTag> Tags = new Dictionary<int, TiffTag>();

        internal TiffDirectory(AtalaImage page) { Page = page; }

        public TiffDirectory(AtalaImage image, ImageEncoder encoder) { Page = (AtalaImage)image.Clone(); }
    }

    /// <summary>The pages of a TIFF file, read from a stream and saved to another, with their annotation tags.</summary>
    public class TiffFile
    {
        private static readonly int[] KeptTags = { (int)TiffTagID.XmpData, (int)TiffTagID.WangAnnotation };

        public List<TiffDirectory> Images { get; } = new List<TiffDirectory>();

        public void Read(Stream stream)
        {
            Images.Clear();
            var decoder = new TiffDecoder();
            int frames = decoder.GetImageInfo(stream).FrameCount;
            for (int i = 0; i < frames; i++)
            {
                var directory = new TiffDirectory(decoder.Read(stream, i, null));
                foreach (int id in KeptTags)
                {
                    var data = TiffTags.Read(stream, i, id);
                    if (data != null) directory.Tags[id] = new TiffTag((TiffTagID)id, data, TiffTagDataType.Byte);
                }
                Images.Add(directory);
            }
            stream.Position = 0;
        }

        public void Save(Stream stream)
        {
            var pages = new List<AtalaImage>();
            var compressions = new List<TiffCodecCompression>();
            var tags = new List<IEnumerable<KeyValuePair<int, byte[]>>>();
            foreach (var d in Images)
            {
                pages.Add(d.Page);
                compressions.Add(null);
                var list = new List<KeyValuePair<int, byte[]>>();
                foreach (var t in d.Tags.Values) list.Add(new KeyValuePair<int, byte[]>((int)t.ID, t.Data as byte[] ?? System.Text.Encoding.ASCII.GetBytes(Convert.ToString(t.Data))));
                tags.Add(list);
            }
            stream.Position = 0;
            TiffPages.Write(stream, pages, compressions, tags);
            stream.SetLength(stream.Position);
        }
    }

    /// <summary>A TIFF file kept to replace tags of its pages, written into the file in place when saved.</summary>
    public class UpdateableTiffFile : IDisposable
    {
        private readonly string _fileName;
        private readonly Dictionary<int, Dictionary<int, TiffTag>> _replaced = new Dictionary<int, Dictionary<int, TiffTag>>();

        public UpdateableTiffFile(string fileName)
        {
            _fileName = fileName;
        }

        public void ReplaceTiffTag(int page, TiffTag tag)
        {
            if (!_replaced.ContainsKey(page)) _replaced[page] = new Dictionary<int, TiffTag>();
            _replaced[page][(int)tag.ID] = tag;
        }

        /// <summary>The file as it is now, with the replaced tags, written to fileName.</summary>
        public void Save(string fileName)
        {
            var tags = new Dictionary<int, IEnumerable<TiffTag>>();
            foreach (var page in _replaced) tags[page.Key] = page.Value.Values;
            File.WriteAllBytes(fileName, TiffTags.Write(File.ReadAllBytes(_fileName), tags));
        }

        public void Dispose()
        {
            _replaced.Clear();
        }
    }

    /// <summary>Reads one tag of a page and writes tags into the pages of a TIFF, with LibTiff.NET.</summary>
    internal static class TiffTags
    {
        public static byte[] Read(Stream stream, int page, int tagId)
        {
            long position = stream.Position;
            stream.Position = 0;
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            stream.Position = position;
            copy.Position = 0;
            using (var tif = LT.Tiff.ClientOpen("in-memory", "r", copy, new LT.TiffStream()))
            {
                if (tif == null || !tif.SetDirectory((short)page)) return null;
                var value = tif.GetField((LT.TiffTag)tagId);
                if (value == null) return null;
                return value.Length > 1 ? value[1].GetBytes() : value[0].GetBytes();
            }
        }

        public static byte[] Write(byte[] tiff, Dictionary<int, IEnumerable<TiffTag>> tags)
        {
            if (tags.Count == 0) return tiff;
            var work = new MemoryStream();
            work.Write(tiff, 0, tiff.Length);
            work.Position = 0;
            using (var tif = LT.Tiff.ClientOpen("in-memory", "r+", work, new LT.TiffStream()))
            {
                foreach (var page in tags)
                {
                    if (!tif.SetDirectory((short)page.Key)) throw new ArgumentOutOfRangeException("page", "The TIFF has no page " + (page.Key + 1) + ".");
                    foreach (var tag in page.Value)
                    {
                        var bytes = tag.Data as byte[] ?? System.Text.Encoding.ASCII.GetBytes(Convert.ToString(tag.Data));
                        if (tif.FindFieldInfo((LT.TiffTag)(int)tag.ID, LT.TiffType.ANY) == null)
                            tif.MergeFieldInfo(new[] { new LT.TiffFieldInfo((LT.TiffTag)(int)tag.ID, -1, -1, LT.TiffType.UNDEFINED, LT.FieldBit.Custom, true, true, "Tag" + (int)tag.ID) }, 1);
                        tif.SetField((LT.TiffTag)(int)tag.ID, bytes.Length, bytes);
                    }
                    tif.RewriteDirectory();
                }
            }
            return work.ToArray();
        }
    }
}

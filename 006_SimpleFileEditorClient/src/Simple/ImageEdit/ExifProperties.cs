// Part of the product's image-file library (Simple.ImageEdit): index values written into a file's
// own properties (Title, Subject, Author, Keywords, Comments) - in a JPEG as the EXIF properties
// Windows shows, in a PDF as its document information (through PDFsharp).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Simple.FileFunctions;

namespace Simple.ImageEdit
{
    public static class ExifProperties
    {
        // The EXIF tags of the properties (Windows' XP tags: UTF-16 text in BYTE values).
        private static readonly Dictionary<string, ushort> Tags = new Dictionary<string, ushort>(StringComparer.OrdinalIgnoreCase)
        {
            { "Title", 0x9C9B }, { "Comments", 0x9C9C }, { "Author", 0x9C9D }, { "Keywords", 0x9C9E }, { "Subject", 0x9C9F }
        };

        /// <summary>
        /// Each field named as a property (Title, Subject, Author, Keywords, Comments) sets that
        /// property; with no Keywords field the fallback is the keywords. Returns an error message,
        /// or an empty string.
        /// </summary>
        public static string ApplyIndexFields(string filePath, string[] fieldNames, string[] fieldValues, string keywordsFallback)
        {
            if (!File.Exists(filePath)) { return "File not found: " + filePath; }
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; fieldNames != null && i < fieldNames.Length; i++)
            {
                var name = (fieldNames[i] ?? string.Empty).Trim();
                if (name.Equals("Comment", StringComparison.OrdinalIgnoreCase)) { name = "Comments"; }
                if (Tags.ContainsKey(name) && fieldValues != null && i < fieldValues.Length) { values[name] = fieldValues[i] ?? string.Empty; }
            }
            if (!values.ContainsKey("Keywords") && !string.IsNullOrEmpty(keywordsFallback)) { values["Keywords"] = keywordsFallback; }
            if (values.Count == 0) { return string.Empty; }

            if (FileTypes.IsPDF(filePath))
            {
                using (var pdf = PdfReader.Open(filePath, PdfDocumentOpenMode.Modify))
                {
                    string v;
                    if (values.TryGetValue("Title", out v)) { pdf.Info.Title = v; }
                    if (values.TryGetValue("Subject", out v)) { pdf.Info.Subject = v; }
                    if (values.TryGetValue("Author", out v)) { pdf.Info.Author = v; }
                    if (values.TryGetValue("Keywords", out v)) { pdf.Info.Keywords = v; }
                    pdf.Save(filePath);
                }
                return string.Empty;
            }
            if (FileTypes.IsInType(filePath, new[] { "jpg", "jpeg" }))
            {
                WriteJpeg(filePath, values);
                return string.Empty;
            }
            return "Properties can't be set on " + Path.GetFileName(filePath) + ": only JPEG and PDF files hold them.";
        }

        /// <summary>Replaces the JPEG's EXIF segment with one holding the properties.</summary>
        private static void WriteJpeg(string filePath, Dictionary<string, string> values)
        {
            var jpeg = File.ReadAllBytes(filePath);
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8) { throw new InvalidDataException(filePath + " is not a JPEG file."); }
            var output = new MemoryStream();
            output.Write(jpeg, 0, 2);
            var exif = ExifSegment(values);
            output.Write(exif, 0, exif.Length);
            var pos = 2;
            // Segments before the image data are copied, except an earlier EXIF segment.
            while (pos + 4 <= jpeg.Length && jpeg[pos] == 0xFF && jpeg[pos + 1] != 0xDA)
            {
                var length = (jpeg[pos + 2] << 8) | jpeg[pos + 3];
                var isExif = jpeg[pos + 1] == 0xE1 && length >= 8 && Encoding.ASCII.GetString(jpeg, pos + 4, 4) == "Exif";
                if (!isExif) { output.Write(jpeg, pos, length + 2); }
                pos += length + 2;
            }
            output.Write(jpeg, pos, jpeg.Length - pos);
            File.WriteAllBytes(filePath, output.ToArray());
        }

        /// <summary>An APP1 segment: "Exif", a little-endian TIFF header and one IFD of the XP tags.</summary>
        private static byte[] ExifSegment(Dictionary<string, string> values)
        {
            var entries = new SortedDictionary<ushort, byte[]>();
            foreach (var v in values) { entries[Tags[v.Key]] = Encoding.Unicode.GetBytes(v.Value + "\0"); }
            var tiff = new MemoryStream();
            var w = new BinaryWriter(tiff);
            w.Write((byte)'I'); w.Write((byte)'I'); w.Write((ushort)42); w.Write(8u);
            w.Write((ushort)entries.Count);
            var dataOffset = 8 + 2 + entries.Count * 12 + 4;
            var data = new MemoryStream();
            foreach (var e in entries)
            {
                w.Write(e.Key); w.Write((ushort)1); w.Write((uint)e.Value.Length);
                if (e.Value.Length <= 4) { var b = new byte[4]; Array.Copy(e.Value, b, e.Value.Length); w.Write(b); }
                else { w.Write((uint)(dataOffset + data.Length)); data.Write(e.Value, 0, e.Value.Length); if (data.Length % 2 == 1) { data.WriteByte(0); } }
            }
            w.Write(0u);
            data.WriteTo(tiff);
            var body = tiff.ToArray();
            var segment = new MemoryStream();
            var length = body.Length + 8;
            segment.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
            segment.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
            segment.Write(body, 0, body.Length);
            return segment.ToArray();
        }
    }
}

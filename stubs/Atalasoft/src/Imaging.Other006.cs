// Stands in for the smaller parts of Atalasoft DotImage that 006 names: the licence call
// (Atalasoft.Licensing: no key is checked or kept), the Office document decoder (Atalasoft.Imaging.
// Codec.Office: reads no format here), XMP metadata of a TIFF frame (Atalasoft.Imaging.Metadata:
// the XMP tag 700, read with System.Drawing), and the WPF viewer's zoom modes (Atalasoft.Imaging.Wpf).
using System;
using System.IO;

namespace Atalasoft.Licensing
{
    public static class AtalaLicense
    {
        /// <summary>The stand-in toolkit needs no licence: the text is not read.</summary>
        public static void SetAssemblyLicense(string license) { }
    }
}

namespace Atalasoft.Imaging.Codec.Office
{
    /// <summary>Word, Excel and PowerPoint documents: no renderer is at hand, so no stream is taken as one.</summary>
    public class OfficeDecoder : UnsupportedDecoder { }
}

namespace Atalasoft.Imaging.Metadata
{
    public class XmpParser
    {
        /// <summary>The XMP packet of the frame, or null when it has none.</summary>
        public byte[] BytesFromImage(Stream stream, int frame)
        {
            var tag = Codec.TiffDecoder.GetTiffTag(700, stream, frame);
            return tag == null ? null : tag.Data as byte[];
        }
    }
}

namespace Atalasoft.Imaging.Wpf
{
    public enum AutoZoomMode { None, BestFit, BestFitShrinkOnly, FitToWidth, FitToHeight }
}

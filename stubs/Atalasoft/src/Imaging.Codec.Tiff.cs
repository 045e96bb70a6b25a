// Stands in for Atalasoft DotImage's TIFF document (namespace Atalasoft.Imaging.Codec.Tiff): the pages of a TIFF
// stream, each read back with new AtalaImage(page.Stream, index, null).
using System.Collections.Generic;
using System.IO;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging.Codec.Tiff
{
    public class TiffPage
    {
        internal TiffPage(Stream stream) { Stream = stream; }

        /// <summary>The stream of the whole document, which all its pages share.</summary>
        public Stream Stream { get; private set; }
    }

    public class TiffDocument
    {
        public TiffDocument(Stream stream)
        {
            Pages = new List<TiffPage>();
            int frames = new TiffDecoder().GetImageInfo(stream).FrameCount;
            for (int i = 0; i < frames; i++) Pages.Add(new TiffPage(stream));
        }

        public List<TiffPage> Pages { get; private set; }
    }
}

// Stands in for Atalasoft's PDF document library (namespace Atalasoft.PdfDoc): opens a PDF, reads and sets each
// page's rotation and saves it, handing on to PDFsharp. The page content is left as it is.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Pdf.IO;

namespace Atalasoft.PdfDoc
{
    /// <summary>A page's turn clockwise, in degrees.</summary>
    public enum PdfPageRotation { None = 0, Rotate90 = 90, Rotate180 = 180, Rotate270 = 270 }

    public enum PdfDocumentType { Pdf, PdfX }

    public class PdfPage
    {
        private readonly PdfSharp.Pdf.PdfPage _page;
        private readonly Stream _stream;

        internal PdfPage(PdfSharp.Pdf.PdfPage page, Stream stream)
        {
            _page = page;
            _stream = stream;
        }

        public PdfPageRotation Rotation
        {
            get { return (PdfPageRotation)(((_page.Rotate % 360) + 360) % 360); }
            set { _page.Rotate = (int)value; }
        }

        /// <summary>The stream of the whole document as it was opened, which all its pages share.</summary>
        public Stream Stream { get { return _stream; } }
    }

    public partial class PdfDocument
    {
        private PdfSharp.Pdf.PdfDocument _doc;
        private readonly MemoryStream _source;

        public PdfDocument(string fileName)
        {
            _source = new MemoryStream(File.ReadAllBytes(fileName));
            _doc = PdfReader.Open(new MemoryStream(_source.ToArray()), PdfDocumentOpenMode.Modify);
            Pages = new List<PdfPage>();
            foreach (PdfSharp.Pdf.PdfPage page in _doc.Pages) Pages.Add(new PdfPage(page, _source));
        }

        public List<PdfPage> Pages { get; private set; }

        public void Save(string fileName)
        {
            if (_doc == null) throw new ObjectDisposedException("PdfDocument");
            _doc.Save(fileName);
        }

        public void Close()
        {
            if (_doc != null) _doc.Dispose();
            _doc = null;
        }
    }
}

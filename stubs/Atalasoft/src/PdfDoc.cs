// Stands in for Atalasoft's PDF document library (namespace Atalasoft.PdfDoc): opens a PDF (a protected one with its
// password), reads and sets each
// page's rotation, composes documents from the pages of others, reads and sets form fields and saves, handing on
// to PDFsharp; a page's text is read by PdfPig. The page content is left as it is. A protected PDF is decrypted
// and encrypted again on save by Debian's qpdf (PDFsharp modifies one only with its owner password).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PdfSharp.Pdf.IO;

namespace Atalasoft.PdfDoc
{
    /// <summary>A page's turn clockwise, in degrees.</summary>
    public enum PdfPageRotation { None = 0, Rotate90 = 90, Rotate180 = 180, Rotate270 = 270 }

    public enum PdfDocumentType { Pdf, PdfA1b }

    public class PdfPage
    {
        private readonly PdfSharp.Pdf.PdfPage _page;
        private readonly Stream _stream;

        internal PdfPage(PdfSharp.Pdf.PdfPage page, Stream stream, PdfDocument owner, int index)
        {
            _page = page;
            _stream = stream;
            Owner = owner;
            Index = index;
        }

        /// <summary>The document the page was read from, and its index there.</summary>
        internal PdfDocument Owner { get; private set; }
        internal int Index { get; private set; }

        public PdfPageRotation Rotation
        {
            get { return (PdfPageRotation)(((_page.Rotate % 360) + 360) % 360); }
            set { _page.Rotate = (int)value; }
        }

        /// <summary>The stream of the whole document as it was opened (a protected one decrypted), which all its pages share.</summary>
        public Stream Stream { get { return _stream; } }

        /// <summary>The words of the page in content order, read by PdfPig; lines end with a line break.</summary>
        public string ExtractText()
        {
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(((MemoryStream)_stream).ToArray()))
                return UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(doc.GetPage(Index + 1));
        }

        /// <summary>Whether the page holds text of its own (not only a scanned image).</summary>
        public bool HasText()
        {
            using (var doc = UglyToad.PdfPig.PdfDocument.Open(((MemoryStream)_stream).ToArray()))
                return doc.GetPage(Index + 1).Letters.Count > 0;
        }
    }

    /// <summary>
    /// A PDF's pages in a list: pages may be removed, reordered or taken from other documents; Save writes the
    /// list as it stands (PDFsharp imports the pages from their documents as they were opened, with their rotation).
    /// </summary>
    public partial class PdfDocument
    {
        private PdfSharp.Pdf.PdfDocument _doc;
        private readonly MemoryStream _source;
        private PdfSharp.Pdf.PdfDocument _import;
        private byte[] _protected;
        private string _password;

        static PdfDocument() { SystemFontResolver.Install(); }

        public PdfDocument()
        {
            _source = new MemoryStream();
            _doc = new PdfSharp.Pdf.PdfDocument();
            Pages = new List<PdfPage>();
        }

        public PdfDocument(string fileName) : this(new MemoryStream(File.ReadAllBytes(fileName)), null) { }

        public PdfDocument(string fileName, string password) : this(new MemoryStream(File.ReadAllBytes(fileName)), password) { }

        /// <summary>
        /// A PDF opened with its user or owner password (qpdf refuses a wrong one); one restricted by an owner password
        /// only opens without one too. A protected document is read decrypted, with its form and outline, and saved
        /// protected as it was.
        /// </summary>
        public PdfDocument(Stream stream, string password)
        {
            _source = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(_source);
            stream.Position = 0;
            try { _doc = PdfReader.Open(new MemoryStream(_source.ToArray()), PdfDocumentOpenMode.Modify); }
            catch (PdfReaderException)
            {
                // PDFsharp needs a password to change it: its user or its owner password.
                _protected = _source.ToArray();
                _password = password ?? string.Empty;
                _source = Qpdf(_protected, null, _password);
                _doc = PdfReader.Open(new MemoryStream(_source.ToArray()), PdfDocumentOpenMode.Modify);
            }
            Pages = new List<PdfPage>();
            for (int i = 0; i < _doc.PageCount; i++) Pages.Add(new PdfPage(_doc.Pages[i], _source, this, i));
        }

        /// <summary>
        /// Debian's qpdf: the PDF decrypted with the password, or, given the protected original, encrypted as that
        /// is (its passwords, permissions and kind of encryption). The password goes in an argument file.
        /// </summary>
        private static MemoryStream Qpdf(byte[] pdf, byte[] original, string password)
        {
            string folder = Path.Combine(Path.GetTempPath(), "qpdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(Path.Combine(folder, "in.pdf"), pdf);
                if (original != null) File.WriteAllBytes(Path.Combine(folder, "original.pdf"), original);
                File.WriteAllLines(Path.Combine(folder, "args"), original == null
                    ? new[] { "--password=" + password, "--decrypt", "in.pdf", "out.pdf" }
                    : new[] { "--copy-encryption=original.pdf", "--encryption-file-password=" + password, "in.pdf", "out.pdf" });
                var psi = new ProcessStartInfo("qpdf", "@args") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true, CreateNoWindow = true };
                using (Process p = Process.Start(psi))
                {
                    string err = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode == 2) throw new InvalidOperationException("qpdf: " + err.Trim()); // 3: written, with warnings
                }
                return new MemoryStream(File.ReadAllBytes(Path.Combine(folder, "out.pdf")));
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (Exception) { }
            }
        }

        /// <summary>Save writes the document protected as the other one is (as it is, when that one is not protected).</summary>
        public void ProtectLike(PdfDocument other)
        {
            _protected = other._protected;
            _password = other._password;
        }

        public List<PdfPage> Pages { get; private set; }

        /// <summary>Whether a viewer opens the document with its bookmarks (outline) shown.</summary>
        public bool DisplayOutline
        {
            get { return _doc.PageMode == PdfSharp.Pdf.PdfPageMode.UseOutlines; }
            set { _doc.PageMode = value ? PdfSharp.Pdf.PdfPageMode.UseOutlines : PdfSharp.Pdf.PdfPageMode.UseNone; }
        }

        /// <summary>The document's form fields, by name.</summary>
        public PdfFormFields Form { get { return new PdfFormFields(_doc); } }

        public void Save(string fileName)
        {
            var data = new MemoryStream();
            Save(data);
            File.WriteAllBytes(fileName, data.ToArray());
        }

        public void Save(Stream stream)
        {
            if (_doc == null) throw new ObjectDisposedException("PdfDocument");
            bool unchanged = Pages.Count == _doc.PageCount;
            for (int i = 0; unchanged && i < Pages.Count; i++) unchanged = Pages[i].Owner == this && Pages[i].Index == i;
            var written = new MemoryStream();
            if (unchanged && _doc.PageCount > 0) _doc.Save(written, false);
            else
            {
                if (Pages.Count == 0) throw new InvalidOperationException("A PDF needs at least one page.");
                using (var output = new PdfSharp.Pdf.PdfDocument())
                {
                    foreach (PdfPage page in Pages)
                    {
                        PdfSharp.Pdf.PdfPage added = output.AddPage(page.Owner.ImportPage(page.Index));
                        added.Rotate = (int)page.Rotation;
                    }
                    output.Save(written, false);
                }
            }
            if (_protected != null) written = Qpdf(written.ToArray(), _protected, _password);
            written.WriteTo(stream);
        }

        private PdfSharp.Pdf.PdfPage ImportPage(int index)
        {
            if (_import == null) _import = PdfReader.Open(new MemoryStream(_source.ToArray()), PdfDocumentOpenMode.Import);
            return _import.Pages[index];
        }

        public void Close()
        {
            if (_doc != null) _doc.Dispose();
            if (_import != null) _import.Dispose();
            _doc = null;
            _import = null;
        }
    }

    /// <summary>The fields of a PDF form (AcroForm), found by their full name.</summary>
    public class PdfFormFields
    {
        private readonly PdfSharp.Pdf.PdfDocument _doc;

        internal PdfFormFields(PdfSharp.Pdf.PdfDocument doc) { _doc = doc; }

        /// <summary>The field's value as text, or null when the form has no such field.</summary>
        public string GetValue(string name)
        {
            PdfSharp.Pdf.AcroForms.PdfAcroField field = Find(name);
            if (field == null) return null;
            var text = field as PdfSharp.Pdf.AcroForms.PdfTextField;
            if (text != null) return text.Text;
            var check = field as PdfSharp.Pdf.AcroForms.PdfCheckBoxField;
            if (check != null) return check.Checked ? "Yes" : "Off";
            PdfSharp.Pdf.PdfItem value = field.Value;
            if (value == null) return string.Empty;
            var str = value as PdfSharp.Pdf.PdfString;
            return str != null ? str.Value : value.ToString().TrimStart('/');
        }

        /// <summary>Sets the field's value; false when the form has no such field.</summary>
        public bool SetValue(string name, string value)
        {
            PdfSharp.Pdf.AcroForms.PdfAcroField field = Find(name);
            if (field == null) return false;
            var text = field as PdfSharp.Pdf.AcroForms.PdfTextField;
            var check = field as PdfSharp.Pdf.AcroForms.PdfCheckBoxField;
            if (text != null) text.Text = value;
            else if (check != null) check.Checked = !(string.IsNullOrEmpty(value) || value == "Off" || value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase));
            else field.Value = new PdfSharp.Pdf.PdfString(value);
            // Viewers draw the fields again from their values.
            _doc.AcroForm.Elements["/NeedAppearances"] = new PdfSharp.Pdf.PdfBoolean(true);
            return true;
        }

        private PdfSharp.Pdf.AcroForms.PdfAcroField Find(string name)
        {
            if (_doc.AcroForm == null) return null;
            return _doc.AcroForm.Fields[name];
        }
    }
}

// Stands in for Atalasoft DotAnnotate (namespaces Atalasoft.Annotate, .UI, .Pdf, .Icons, .Formatters,
// .Importers, .Exporters) as 006's AnnoViewer calls it: annotation objects with their pens, brushes
// and fonts, layers, the controller of a viewer's annotations (create, select, cut/copy/paste, remove,
// undo), the XMP form they are saved in (a TIFF tag), and PDF annotations written and read with PDFsharp.
// Drawing them and editing them with the mouse: Annotate.Drawing.cs and AnnotateViewer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Atalasoft.Annotate.UI;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Atalasoft.Annotate
{
    /// <summary>
    /// Imitates Atalasoft DotAnnotate's annotation types and controller, undo list, XMP formatter,
    /// PDF importer and exporter and icon source, all in managed code. Every saved or exported
    /// annotation is first flattened by AnnotationFactory.ToData into an AnnotationData tree, and
    /// every loaded or imported one is rebuilt by FromData. XmpFormatter turns that tree into an
    /// XmlSerializer document wrapped in an xmpmeta element. The PDF exporter writes the same data
    /// as PDFsharp annotation dictionaries, with base64 of that XMP under DataKey when embedding is
    /// on. The importer reads such a copy back before it falls back to the PDF subtype.
    /// </summary>
    public enum FillType { Solid, Hatched, Texture, LinearGradient }

    public enum AnnotationUnit { Pixel, Inch }

    public enum AnnotationDataFormat { Wang, Xmp }

    public class AnnotationBrush
    {
        public AnnotationBrush() : this(Color.Black) { }
        public AnnotationBrush(Color color) { Color = color; }
        public Color Color { get; set; }
        public FillType FillType { get; set; }
        public Color HatchForeColor { get; set; }
    }

    public class AnnotationPen
    {
        public AnnotationPen() : this(Color.Black, 1f) { }
        public AnnotationPen(Color color, float width) { Color = color; Width = width; }
        public Color Color { get; set; }
        public float Width { get; set; }
        public AnnotationBrush Brush { get; set; }
    }

    public class AnnotationFont
    {
        public AnnotationFont() : this("Arial", 12f, false, false, false, false) { }
        public AnnotationFont(string name, float size, bool bold, bool italic, bool underline, bool strikeout)
        {
            Name = name; Size = size; Bold = bold; Italic = italic; Underline = underline; Strikeout = strikeout;
        }
        public string Name { get; set; }
        public float Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }
    }

    /// <summary>
    /// The stored form of an annotation: its kind, name, place (image pixels), text and look. The Data of
    /// a live annotation names it; the stored form is taken from the annotation when it is saved.
    /// </summary>
    public class AnnotationData
    {
        public string Kind { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public RectangleF Bounds { get; set; }
        public string Text { get; set; } = string.Empty;
        public int FillColor { get; set; }
        public bool Translucent { get; set; }
        public int OutlineColor { get; set; }
        public float OutlineWidth { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool FontBold { get; set; }
        public int FontColor { get; set; }
        public string MarkupType { get; set; }
        public string ImageFile { get; set; }
        public byte[] ImageData { get; set; }
        public List<AnnotationData> Items { get; set; } = new List<AnnotationData>();

        internal AnnotationUI Owner;

        /// <summary>This annotation's stored form as it is now.</summary>
        internal AnnotationData Current() { return Owner == null ? this : AnnotationFactory.ToData(Owner); }
    }

    public class AnnotationDataCollection : List<AnnotationData> { }

    public class AnnotationImage
    {
        public AnnotationImage(string fileName) { FileName = fileName; }
        internal AnnotationImage(string fileName, byte[] data) { FileName = fileName; Data = data; }
        public string FileName { get; }
        /// <summary>The image file's bytes, kept with the annotation so it shows where the file is gone.</summary>
        internal byte[] Data { get; set; }

        internal byte[] Bytes()
        {
            if (Data == null && !string.IsNullOrEmpty(FileName) && File.Exists(FileName)) Data = File.ReadAllBytes(FileName);
            return Data;
        }
    }

    public class AnnotationEventArgs : EventArgs
    {
        public AnnotationEventArgs(AnnotationUI annotation) { Annotation = annotation; }
        public AnnotationUI Annotation { get; }
    }

    public delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);

    /// <summary>Writes and reads annotation data in one format.</summary>
    public interface IAnnotationDataFormatter
    {
        byte[] Serialize(AnnotationData data);
        AnnotationData Deserialize(byte[] bytes);
    }

    /// <summary>The undo list of a viewer's annotation changes: each change with its undo and redo.</summary>
    public class UndoManager
    {
        private readonly Stack<KeyValuePair<Action, Action>> _undo = new Stack<KeyValuePair<Action, Action>>();
        private readonly Stack<KeyValuePair<Action, Action>> _redo = new Stack<KeyValuePair<Action, Action>>();
        public event EventHandler UndoListChanged;
        public int Levels { get; set; }
        public int UndoCount { get { return _undo.Count; } }
        public int RedoCount { get { return _redo.Count; } }

        internal void Add(Action undo, Action redo)
        {
            _undo.Push(new KeyValuePair<Action, Action>(undo, redo));
            _redo.Clear();
            Changed();
        }

        public void Undo()
        {
            if (_undo.Count == 0) return;
            var change = _undo.Pop();
            change.Key();
            _redo.Push(change);
            Changed();
        }

        public void Redo()
        {
            if (_redo.Count == 0) return;
            var change = _redo.Pop();
            change.Value();
            _undo.Push(change);
            Changed();
        }

        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
            Changed();
        }

        private void Changed() { UndoListChanged?.Invoke(this, EventArgs.Empty); }
    }
}

namespace Atalasoft.Annotate.UI
{
    public enum CreateAnnotationMode { Default, Edit, DontShowEditor }

    public enum AnnotateInteractMode { None, Author, View }

    public partial class AnnotationUI : ICloneable
    {
        public AnnotationUI() { Data = new AnnotationData { Owner = this }; }

        public AnnotationData Data { get; private set; }
        public System.Windows.Forms.ContextMenuStrip ContextMenuStrip { get; set; }
        public bool Selected { get; set; }
        public LayerAnnotation Parent { get; internal set; }
        public PointF Location
        {
            get { return Bounds.Location; }
            set { Bounds = new RectangleF(value, Bounds.Size); }
        }
        public SizeF Size
        {
            get { return Bounds.Size; }
            set { Bounds = new RectangleF(Bounds.Location, value); }
        }

        /// <summary>Takes the annotation off its layer; the viewer's undo list can put it back.</summary>
        public void Remove()
        {
            var layer = Parent;
            if (layer == null || !layer.Items.Remove(this)) return;
            var controller = layer.Controller;
            if (controller != null) controller.UndoManager.Add(() => layer.Items.Add(this), () => layer.Items.Remove(this));
        }

        /// <summary>A copy with its own pens, brushes, fonts and name.</summary>
        public virtual object Clone()
        {
            var copy = (AnnotationUI)MemberwiseClone();
            copy.Parent = null;
            copy.Selected = false;
            copy.Data = new AnnotationData { Name = Data.Name, Owner = copy };
            foreach (var p in copy.GetType().GetProperties())
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                if (p.PropertyType != typeof(AnnotationBrush) && p.PropertyType != typeof(AnnotationPen) && p.PropertyType != typeof(AnnotationFont)) continue;
                var value = p.GetValue(copy, null);
                if (value != null) p.SetValue(copy, typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(value, null), null);
            }
            return copy;
        }
    }

    public class AnnotationUICollection : List<AnnotationUI>
    {
        private readonly LayerAnnotation _owner;
        internal AnnotationUICollection(LayerAnnotation owner) { _owner = owner; }

        public new void Add(AnnotationUI item)
        {
            item.Parent = _owner;
            base.Add(item);
            _owner.Repaint();
        }

        public new bool Remove(AnnotationUI item)
        {
            bool removed = base.Remove(item);
            if (removed) item.Parent = null;
            _owner.Repaint();
            return removed;
        }
    }

    public class LayerAnnotation : AnnotationUI
    {
        public LayerAnnotation() { Items = new AnnotationUICollection(this); }
        public AnnotationUICollection Items { get; }
        internal AnnotationController Controller;

        internal void Repaint()
        {
            if (Controller != null && Controller.Viewer != null) Controller.Viewer.Invalidate();
        }
    }

    public class LayerCollection : List<LayerAnnotation>
    {
        private readonly AnnotationController _owner;
        internal LayerCollection(AnnotationController owner) { _owner = owner; }

        public new void Add(LayerAnnotation layer)
        {
            layer.Controller = _owner;
            base.Add(layer);
        }
    }

    public class RectangleAnnotation : AnnotationUI
    {
        public bool Translucent { get; set; }
        public AnnotationBrush Fill { get; set; } = new AnnotationBrush(Color.White);
        public AnnotationPen Outline { get; set; } = new AnnotationPen();
    }

    public class EllipseAnnotation : RectangleAnnotation { }
    public class RectangleHighlighterAnnotation : RectangleAnnotation { public RectangleHighlighterAnnotation() { Translucent = true; Fill = new AnnotationBrush(Color.Yellow); Outline = null; } }
    public class RedactionAnnotation : RectangleAnnotation { public RedactionAnnotation() { Fill = new AnnotationBrush(Color.Black); } }
    public class LineAnnotation : AnnotationUI { public AnnotationPen Outline { get; set; } = new AnnotationPen(Color.Black, 2f); }
    public class LinesAnnotation : LineAnnotation { }
    public class FreehandAnnotation : LineAnnotation { }
    public class FreehandHighlighterAnnotation : LineAnnotation { public FreehandHighlighterAnnotation() { Outline = new AnnotationPen(Color.FromArgb(128, Color.Yellow), 12f); } }
    public class PolygonAnnotation : RectangleAnnotation { }
    public class EmbeddedImageAnnotation : AnnotationUI { public AnnotationImage Image { get; set; } }
    public class ReferencedImageAnnotation : AnnotationUI { public string FileName { get; set; } }

    public class TextAnnotation : RectangleAnnotation
    {
        public string Text { get; set; } = string.Empty;
        public bool EditMode { get; set; }
        public AnnotationFont Font { get; set; } = new AnnotationFont();
        public AnnotationBrush FontBrush { get; set; } = new AnnotationBrush(Color.Black);
    }

    public class CalloutAnnotation : TextAnnotation { }
    public class NoteAnnotation : TextAnnotation { }
    public class RubberStampAnnotation : TextAnnotation
    {
        public RubberStampAnnotation() { Fill = null; Outline = new AnnotationPen(Color.Red, 3f); Font = new AnnotationFont("Arial", 24f, true, false, false, false); }
    }

    /// <summary>The annotations of a viewer: layers, the selection, the clipboard and the undo list.</summary>
    public class AnnotationController
    {
        private AnnotationUI _clipboard;

        internal AnnotationController(AnnotateViewer viewer)
        {
            Viewer = viewer;
            Layers = new LayerCollection(this);
        }

        internal AnnotateViewer Viewer { get; }

        public event AnnotationEventHandler AnnotationCreated;
        public LayerCollection Layers { get; }
        public UndoManager UndoManager { get; } = new UndoManager();
        public bool ClipToDocument { get; set; }

        public LayerAnnotation CurrentLayer
        {
            get { return Layers.Count > 0 ? Layers[0] : null; }
        }

        public List<AnnotationUI> SelectedAnnotations
        {
            get
            {
                var selected = new List<AnnotationUI>();
                foreach (var layer in Layers) foreach (var a in layer.Items) if (a.Selected) selected.Add(a);
                return selected;
            }
        }

        public AnnotationUI ActiveAnnotation
        {
            get { var s = SelectedAnnotations; return s.Count > 0 ? s[s.Count - 1] : null; }
        }

        public int CountAnnotations(LayerAnnotation layer) { return layer == null ? 0 : layer.Items.Count; }

        public void ClearSelection()
        {
            foreach (var layer in Layers) foreach (var a in layer.Items) a.Selected = false;
            if (Viewer != null) Viewer.Invalidate();
        }

        public void SelectFromBounds(RectangleF bounds, bool wholly)
        {
            foreach (var layer in Layers)
                foreach (var a in layer.Items)
                    a.Selected = wholly ? bounds.Contains(a.Bounds) : bounds.IntersectsWith(a.Bounds);
            if (Viewer != null) Viewer.Invalidate();
        }

        public void CreateAnnotation(AnnotationUI annotation) { CreateAnnotation(annotation, CreateAnnotationMode.Default); }

        /// <summary>
        /// An annotation without a place is drawn next on the viewer with the mouse; one with a place is
        /// added at once.
        /// </summary>
        public void CreateAnnotation(AnnotationUI annotation, CreateAnnotationMode mode)
        {
            if (annotation == null) return;
            if (annotation.Bounds.IsEmpty && Viewer != null && Viewer.Image != null)
            {
                Viewer.BeginDrawing(annotation);
                return;
            }
            Add(annotation);
        }

        internal void Add(AnnotationUI annotation)
        {
            if (CurrentLayer == null) Layers.Add(new LayerAnnotation());
            var layer = CurrentLayer;
            layer.Items.Add(annotation);
            UndoManager.Add(() => layer.Items.Remove(annotation), () => layer.Items.Add(annotation));
            AnnotationCreated?.Invoke(this, new AnnotationEventArgs(annotation));
        }

        public bool CanPaste() { return _clipboard != null && CurrentLayer != null; }

        public void Copy() { var a = ActiveAnnotation; if (a != null) _clipboard = (AnnotationUI)a.Clone(); }

        public void Cut()
        {
            var a = ActiveAnnotation;
            if (a == null) return;
            Copy();
            a.Remove();
        }

        /// <summary>A copy of the copied annotation, a little below and to the right of it.</summary>
        public void Paste()
        {
            if (!CanPaste()) return;
            var copy = (AnnotationUI)_clipboard.Clone();
            copy.Location = new PointF(copy.Location.X + 10, copy.Location.Y + 10);
            _clipboard = (AnnotationUI)copy.Clone();
            CreateAnnotation(copy);
        }

        /// <summary>Loads stored annotations into the layer.</summary>
        public void Load(byte[] data, LayerAnnotation layer, AnnotationDataFormat format)
        {
            // Any format other than Xmp throws here, so Wang data can't be loaded at all, unlike
            // Atalasoft's controller, which also reads Wang annotation data.
            if (format != AnnotationDataFormat.Xmp) throw new NotSupportedException("Wang annotation data is not read by this stand-in.");
            var stored = new Atalasoft.Annotate.Formatters.XmpFormatter().Deserialize(data);
            foreach (var item in stored.Items) layer.Items.Add(AnnotationFactory.FromData(item));
        }

        /// <summary>The layer's annotations in the formatter's format.</summary>
        public byte[] Save(LayerAnnotation layer, IAnnotationDataFormatter formatter)
        {
            return formatter.Serialize(AnnotationFactory.ToData(layer));
        }
    }

    internal static class AnnotationFactory
    {
        private static int Argb(AnnotationBrush b) { return b == null ? 0 : b.Color.ToArgb(); }

        public static AnnotationData ToData(AnnotationUI a)
        {
            var data = new AnnotationData { Kind = a.GetType().Name, Name = a.Data.Name, Bounds = a.Bounds };
            var rect = a as RectangleAnnotation;
            if (rect != null)
            {
                data.FillColor = Argb(rect.Fill);
                data.Translucent = rect.Translucent;
                if (rect.Outline != null) { data.OutlineColor = rect.Outline.Color.ToArgb(); data.OutlineWidth = rect.Outline.Width; }
            }
            var line = a as LineAnnotation;
            if (line != null && line.Outline != null) { data.OutlineColor = line.Outline.Color.ToArgb(); data.OutlineWidth = line.Outline.Width; }
            var text = a as TextAnnotation;
            if (text != null)
            {
                data.Text = text.Text;
                if (text.Font != null) { data.FontName = text.Font.Name; data.FontSize = text.Font.Size; data.FontBold = text.Font.Bold; }
                data.FontColor = Argb(text.FontBrush);
            }
            var markup = a as Atalasoft.Annotate.Pdf.PdfMarkupAnnotation;
            if (markup != null) data.MarkupType = markup.MarkupType.ToString();
            var embedded = a as EmbeddedImageAnnotation;
            if (embedded != null && embedded.Image != null) { data.ImageFile = embedded.Image.FileName; data.ImageData = embedded.Image.Bytes(); }
            var referenced = a as ReferencedImageAnnotation;
            if (referenced != null) data.ImageFile = referenced.FileName;
            var layer = a as LayerAnnotation;
            if (layer != null) foreach (var item in layer.Items) data.Items.Add(ToData(item));
            return data;
        }

        public static AnnotationUI FromData(AnnotationData data)
        {
            AnnotationUI a;
            if (data.Kind == "PdfMarkupAnnotation")
            {
                Atalasoft.Annotate.Pdf.PdfMarkupType type;
                Enum.TryParse(data.MarkupType, out type);
                a = new Atalasoft.Annotate.Pdf.PdfMarkupAnnotation(null, type);
            }
            else
            {
                var t = typeof(AnnotationUI).Assembly.GetType("Atalasoft.Annotate.UI." + data.Kind)
                    ?? typeof(AnnotationUI).Assembly.GetType("Atalasoft.Annotate.Pdf." + data.Kind);
                if (t == null || !typeof(AnnotationUI).IsAssignableFrom(t)) t = typeof(RectangleAnnotation);
                a = (AnnotationUI)Activator.CreateInstance(t);
            }
            a.Bounds = data.Bounds;
            a.Data.Name = data.Name;
            var rect = a as RectangleAnnotation;
            if (rect != null)
            {
                rect.Fill = data.FillColor == 0 ? null : new AnnotationBrush(Color.FromArgb(data.FillColor));
                rect.Translucent = data.Translucent;
                rect.Outline = data.OutlineWidth > 0 ? new AnnotationPen(Color.FromArgb(data.OutlineColor), data.OutlineWidth) : null;
            }
            var line = a as LineAnnotation;
            if (line != null && data.OutlineWidth > 0) line.Outline = new AnnotationPen(Color.FromArgb(data.OutlineColor), data.OutlineWidth);
            var text = a as TextAnnotation;
            if (text != null)
            {
                text.Text = data.Text ?? string.Empty;
                if (!string.IsNullOrEmpty(data.FontName)) text.Font = new AnnotationFont(data.FontName, data.FontSize, data.FontBold, false, false, false);
                text.FontBrush = new AnnotationBrush(Color.FromArgb(data.FontColor));
            }
            var embedded = a as EmbeddedImageAnnotation;
            if (embedded != null) embedded.Image = new AnnotationImage(data.ImageFile, data.ImageData);
            var referenced = a as ReferencedImageAnnotation;
            if (referenced != null) referenced.FileName = data.ImageFile;
            return a;
        }
    }
}

namespace Atalasoft.Annotate.Formatters
{
    /// <summary>Annotation data as an XMP packet: an xmpmeta element holding the annotations as XML.</summary>
    public class XmpFormatter : IAnnotationDataFormatter
    {
        public byte[] Serialize(AnnotationData data)
        {
            var serializer = new XmlSerializer(typeof(AnnotationData));
            using (var ms = new MemoryStream())
            {
                using (var w = new StreamWriter(ms, new UTF8Encoding(false)))
                {
                    w.Write("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">");
                    var sb = new StringBuilder();
                    using (var sw = new StringWriter(sb)) serializer.Serialize(sw, data.Current());
                    var xml = sb.ToString();
                    int start = xml.IndexOf("?>");
                    w.Write(start >= 0 ? xml.Substring(start + 2) : xml);
                    w.Write("</x:xmpmeta>");
                }
                return ms.ToArray();
            }
        }

        public AnnotationData Deserialize(byte[] bytes)
        {
            var text = Encoding.UTF8.GetString(bytes);
            int start = text.IndexOf("<AnnotationData");
            int end = text.LastIndexOf("</x:xmpmeta>");
            if (start < 0 || end < start) return new AnnotationData();
            var serializer = new XmlSerializer(typeof(AnnotationData));
            using (var sr = new StringReader(text.Substring(start, end - start)))
                return (AnnotationData)serializer.Deserialize(sr);
        }
    }
}

namespace Atalasoft.Annotate.Importers
{
    public interface IAnnotationDataImporter
    {
        /// <summary>The annotations of one page of the document, placed in pixels at the resolution.</summary>
        List<AnnotationUI> Import(Stream document, int page, double resolution);
    }

    /// <summary>
    /// The annotations of a PDF page: those written with their data embedded come back as they were
    /// saved; other square, circle, text, stamp, line and markup annotations as the nearest kind here.
    /// </summary>
    public class PdfAnnotationDataImporter : IAnnotationDataImporter
    {
        public List<AnnotationUI> Import(Stream document, int page, double resolution)
        {
            var list = new List<AnnotationUI>();
            if (!new Atalasoft.Imaging.Codec.Pdf.PdfDecoder().IsValidFormat(document)) return list;
            document.Position = 0;
            var copy = new MemoryStream();
            document.CopyTo(copy);
            document.Position = 0;
            copy.Position = 0;
            // A protected PDF, which this importer has no password for, shows no annotations.
            PdfSharp.Pdf.PdfDocument opened;
            try { opened = PdfReader.Open(copy, PdfDocumentOpenMode.Import); }
            catch (PdfReaderException) { return list; }
            using (var doc = opened)
            {
                if (page < 0 || page >= doc.PageCount) return list;
                var pdfPage = doc.Pages[page];
                var annots = pdfPage.Elements.GetArray("/Annots");
                if (annots == null) return list;
                double scale = resolution / 72.0, height = pdfPage.Height.Point;
                for (int i = 0; i < annots.Elements.Count; i++)
                {
                    var dict = annots.Elements.GetDictionary(i);
                    if (dict == null || dict.Elements.GetArray("/Rect") == null) continue;
                    var r = dict.Elements.GetRectangle("/Rect");
                    var bounds = new RectangleF((float)(r.X1 * scale), (float)((height - r.Y2) * scale), (float)((r.X2 - r.X1) * scale), (float)((r.Y2 - r.Y1) * scale));
                    AnnotationData data = null;
                    var embedded = dict.Elements.GetString(Atalasoft.Annotate.Exporters.PdfAnnotationDataExporter.DataKey);
                    if (!string.IsNullOrEmpty(embedded))
                    {
                        try { data = new Atalasoft.Annotate.Formatters.XmpFormatter().Deserialize(Convert.FromBase64String(embedded)); } catch (FormatException) { }
                    }
                    if (data == null) data = FromPdf(dict);
                    if (data == null) continue;
                    data.Bounds = bounds;
                    list.Add(AnnotationFactory.FromData(data));
                }
            }
            return list;
        }

        private static AnnotationData FromPdf(PdfDictionary dict)
        {
            string subtype = dict.Elements.GetName("/Subtype");
            var data = new AnnotationData { Text = dict.Elements.GetString("/Contents"), OutlineColor = Color.Black.ToArgb(), OutlineWidth = 1 };
            switch (subtype)
            {
                case "/Square": data.Kind = "RectangleAnnotation"; data.FillColor = Color.White.ToArgb(); break;
                case "/Circle": data.Kind = "EllipseAnnotation"; data.FillColor = Color.White.ToArgb(); break;
                case "/FreeText": case "/Text": data.Kind = "TextAnnotation"; data.FontName = "Arial"; data.FontSize = 12; data.FontColor = Color.Black.ToArgb(); break;
                case "/Stamp": data.Kind = "RubberStampAnnotation"; data.FontName = "Arial"; data.FontSize = 24; data.FontBold = true; data.FontColor = Color.Red.ToArgb(); data.OutlineColor = Color.Red.ToArgb(); data.OutlineWidth = 3; break;
                case "/Line": data.Kind = "PdfLineAnnotation"; break;
                case "/Highlight": data.Kind = "PdfMarkupAnnotation"; data.MarkupType = "Highlight"; data.FillColor = Color.Yellow.ToArgb(); data.OutlineWidth = 0; break;
                case "/Underline": data.Kind = "PdfMarkupAnnotation"; data.MarkupType = "Underline"; break;
                case "/StrikeOut": data.Kind = "PdfMarkupAnnotation"; data.MarkupType = "Strikeout"; break;
                case "/Squiggly": data.Kind = "PdfMarkupAnnotation"; data.MarkupType = "Squiggly"; break;
                default: return null;
            }
            return data;
        }
    }
}

namespace Atalasoft.Annotate.Exporters
{
    /// <summary>Writes annotation layers into a PDF as PDF annotations, one layer a page, with PDFsharp.</summary>
    public class PdfAnnotationDataExporter
    {
        /// <summary>The key of an annotation's dictionary that holds its stored form (base64 of the XMP form).</summary>
        internal const string DataKey = "/AnnoData";

        public bool AlwaysEmbedAnnotationData { get; set; }
        public bool OverwriteExistingAnnotations { get; set; }

        /// <summary>
        /// Adds the annotations of data[i] to page i of the PDF in the stream and writes the PDF back to it.
        /// Annotations are placed in image pixels of the page at resolutions[i]; pageSizes[i] is the page in
        /// those pixels.
        /// </summary>
        public void ExportOver(Stream pdf, SizeF[] pageSizes, AnnotationUnit unit, Atalasoft.Imaging.Dpi[] resolutions, AnnotationDataCollection data)
        {
            pdf.Position = 0;
            var copy = new MemoryStream();
            pdf.CopyTo(copy);
            copy.Position = 0;
            using (var doc = PdfReader.Open(copy, PdfDocumentOpenMode.Modify))
            {
                for (int i = 0; i < data.Count && i < doc.PageCount; i++)
                {
                    var page = doc.Pages[i];
                    var annots = page.Elements.GetArray("/Annots");
                    if (annots == null || OverwriteExistingAnnotations)
                    {
                        annots = new PdfArray(doc);
                        page.Elements["/Annots"] = annots;
                    }
                    double sx = 72.0 / (resolutions[i].X > 0 ? resolutions[i].X : 96), sy = 72.0 / (resolutions[i].Y > 0 ? resolutions[i].Y : 96);
                    double height = page.Height.Point;
                    foreach (var item in data[i].Current().Items)
                    {
                        var dict = ToPdf(doc, item, sx, sy, height);
                        if (dict == null) continue;
                        if (AlwaysEmbedAnnotationData)
                        {
                            dict.Elements[DataKey] = new PdfString(Convert.ToBase64String(new Atalasoft.Annotate.Formatters.XmpFormatter().Serialize(item)));
                        }
                        doc.Internals.AddObject(dict);
                        annots.Elements.Add(dict.Reference);
                    }
                }
                pdf.SetLength(0);
                doc.Save(pdf, false);
            }
        }

        private static PdfArray Color3(PdfDocument doc, int argb)
        {
            var c = Color.FromArgb(argb);
            return new PdfArray(doc, new PdfReal(c.R / 255.0), new PdfReal(c.G / 255.0), new PdfReal(c.B / 255.0));
        }

        private static PdfDictionary ToPdf(PdfDocument doc, AnnotationData a, double sx, double sy, double height)
        {
            double x1 = a.Bounds.Left * sx, x2 = a.Bounds.Right * sx, y1 = height - a.Bounds.Bottom * sy, y2 = height - a.Bounds.Top * sy;
            string subtype;
            switch (a.Kind)
            {
                case "RectangleAnnotation": case "RectangleHighlighterAnnotation": case "RedactionAnnotation": case "PolygonAnnotation": subtype = "/Square"; break;
                case "EllipseAnnotation": subtype = "/Circle"; break;
                case "TextAnnotation": case "CalloutAnnotation": case "NoteAnnotation": subtype = "/FreeText"; break;
                case "RubberStampAnnotation": case "EmbeddedImageAnnotation": case "ReferencedImageAnnotation": subtype = "/Stamp"; break;
                case "LineAnnotation": case "LinesAnnotation": case "FreehandAnnotation": case "FreehandHighlighterAnnotation": case "PdfLineAnnotation": subtype = "/Line"; break;
                case "PdfMarkupAnnotation": subtype = a.MarkupType == "Strikeout" ? "/StrikeOut" : "/" + a.MarkupType; break;
                default: return null;
            }
            var dict = new PdfDictionary(doc);
            dict.Elements["/Type"] = new PdfName("/Annot");
            dict.Elements["/Subtype"] = new PdfName(subtype);
            dict.Elements["/Rect"] = new PdfArray(doc, new PdfReal(x1), new PdfReal(y1), new PdfReal(x2), new PdfReal(y2));
            dict.Elements["/F"] = new PdfInteger(4);
            if (!string.IsNullOrEmpty(a.Text)) dict.Elements["/Contents"] = new PdfString(a.Text);
            if (a.OutlineWidth > 0) dict.Elements["/C"] = Color3(doc, a.OutlineColor);
            else if (a.FillColor != 0) dict.Elements["/C"] = Color3(doc, a.FillColor);
            if (subtype == "/Square" || subtype == "/Circle")
            {
                if (a.FillColor != 0) dict.Elements["/IC"] = Color3(doc, a.FillColor);
                dict.Elements["/BS"] = new PdfDictionary(doc);
                ((PdfDictionary)dict.Elements["/BS"]).Elements["/W"] = new PdfReal(a.OutlineWidth * sx);
            }
            if (a.Translucent) dict.Elements["/CA"] = new PdfReal(0.5);
            if (subtype == "/FreeText")
            {
                var c = Color.FromArgb(a.FontColor);
                dict.Elements["/DA"] = new PdfString(string.Format(System.Globalization.CultureInfo.InvariantCulture, "/Helv {0:0.##} Tf {1:0.###} {2:0.###} {3:0.###} rg", a.FontSize > 0 ? a.FontSize : 12, c.R / 255.0, c.G / 255.0, c.B / 255.0));
            }
            if (subtype == "/Line") dict.Elements["/L"] = new PdfArray(doc, new PdfReal(x1), new PdfReal(y2), new PdfReal(x2), new PdfReal(y1));
            if (a.Kind == "PdfMarkupAnnotation")
                dict.Elements["/QuadPoints"] = new PdfArray(doc, new PdfReal(x1), new PdfReal(y2), new PdfReal(x2), new PdfReal(y2), new PdfReal(x1), new PdfReal(y1), new PdfReal(x2), new PdfReal(y1));
            return dict;
        }
    }
}

namespace Atalasoft.Annotate.Pdf
{
    public enum PdfMarkupType { Highlight, Squiggly, Strikeout, Underline }

    public class PdfMarkupAnnotation : RectangleAnnotation
    {
        public PdfMarkupAnnotation(object data, PdfMarkupType markupType)
        {
            MarkupType = markupType;
            Translucent = markupType == PdfMarkupType.Highlight;
            Fill = markupType == PdfMarkupType.Highlight ? new AnnotationBrush(Color.Yellow) : null;
            Outline = markupType == PdfMarkupType.Highlight ? null : new AnnotationPen(Color.Blue, 2f);
        }
        public PdfMarkupType MarkupType { get; set; }
        public double SquigglyHeight { get; set; }
        public List<Atalasoft.Utils.Geometry.QuadrilateralF> Quadrilaterals { get; } = new List<Atalasoft.Utils.Geometry.QuadrilateralF>();
    }

    public class PdfLineAnnotation : LineAnnotation { }
}

namespace Atalasoft.Annotate.Icons
{
    public enum AnnotateIconSize { Small, Large }

    public enum AnnotateIcon
    {
        CalloutAnnotation, EllipseAnnotation, FreehandAnnotation, FreehandHighlighterAnnotation, RectangleHighlighterAnnotation,
        ImageAnnotation, LineAnnotation, LinesAnnotation, NoteAnnotation, PolygonAnnotation, RectangleAnnotation,
        RedactionAnnotation, ReferencedImageAnnotation, RubberStampAnnotation, TextAnnotation, PdfMarkupAnnotation, PdfLineAnnotation
    }

    public static class IconResource
    {
        /// <summary>A plain icon: a square with the first letter of the annotation kind.</summary>
        public static Image ExtractAnnotationIcon(AnnotateIcon icon, AnnotateIconSize size)
        {
            // The icon is drawn at run time as a gray-bordered box holding the enum name's first
            // letter, 16 or 32 pixels square, unlike Atalasoft, which returns its own built-in
            // annotation icon images.
            int side = size == AnnotateIconSize.Small ? 16 : 32;
            var bmp = new Bitmap(side, side);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Gray, 0, 0, side - 1, side - 1);
                using (var font = new Font(FontFamily.GenericSansSerif, side / 2f, GraphicsUnit.Pixel))
                    g.DrawString(icon.ToString().Substring(0, 1), font, Brushes.Black, 2, 1);
            }
            return bmp;
        }
    }
}

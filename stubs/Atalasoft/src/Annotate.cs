// Stands in for Atalasoft DotAnnotate (namespaces Atalasoft.Annotate, .UI, .Pdf, .Icons, .Formatters,
// .Importers, .Exporters) as 006's AnnoViewer calls it: annotation objects with their pens, brushes
// and fonts, layers, the controller of a viewer's annotations (create, select, cut/copy/paste, undo),
// and the data formats they are saved in. Drawing, editing with the mouse and writing annotations into
// PDFs belong to a later issue.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Atalasoft.Annotate.UI;

namespace Atalasoft.Annotate
{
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

    /// <summary>The stored form of an annotation: its kind, name, place and text.</summary>
    public class AnnotationData
    {
        public string Kind { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public RectangleF Bounds { get; set; }
        public string Text { get; set; } = string.Empty;
        public List<AnnotationData> Items { get; set; } = new List<AnnotationData>();
    }

    public class AnnotationDataCollection : List<AnnotationData> { }

    public class AnnotationImage
    {
        public AnnotationImage(string fileName) { FileName = fileName; }
        public string FileName { get; }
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
        public AnnotationData Data { get; } = new AnnotationData();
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

        public void Remove()
        {
            if (Parent != null) Parent.Items.Remove(this);
        }

        public virtual object Clone()
        {
            var copy = (AnnotationUI)MemberwiseClone();
            copy.Parent = null;
            return copy;
        }
    }

    public class AnnotationUICollection : List<AnnotationUI>
    {
        private readonly LayerAnnotation _owner;
        internal AnnotationUICollection(LayerAnnotation owner) { _owner = owner; }
        public new void Add(AnnotationUI item) { item.Parent = _owner; base.Add(item); }
    }

    public class LayerAnnotation : AnnotationUI
    {
        public LayerAnnotation() { Items = new AnnotationUICollection(this); }
        public AnnotationUICollection Items { get; }
    }

    public class LayerCollection : List<LayerAnnotation> { }

    public class RectangleAnnotation : AnnotationUI
    {
        public bool Translucent { get; set; }
        public AnnotationBrush Fill { get; set; } = new AnnotationBrush(Color.White);
        public AnnotationPen Outline { get; set; } = new AnnotationPen();
    }

    public class EllipseAnnotation : RectangleAnnotation { }
    public class RectangleHighlighterAnnotation : RectangleAnnotation { public RectangleHighlighterAnnotation() { Translucent = true; Fill = new AnnotationBrush(Color.Yellow); } }
    public class RedactionAnnotation : RectangleAnnotation { public RedactionAnnotation() { Fill = new AnnotationBrush(Color.Black); } }
    public class LineAnnotation : AnnotationUI { public AnnotationPen Outline { get; set; } = new AnnotationPen(); }
    public class LinesAnnotation : LineAnnotation { }
    public class FreehandAnnotation : LineAnnotation { }
    public class FreehandHighlighterAnnotation : LineAnnotation { }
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
    public class RubberStampAnnotation : TextAnnotation { }

    /// <summary>The annotations of a viewer: layers, the selection, the clipboard and the undo list.</summary>
    public class AnnotationController
    {
        private AnnotationUI _clipboard;
        internal AnnotationController() { }

        public event AnnotationEventHandler AnnotationCreated;
        public LayerCollection Layers { get; } = new LayerCollection();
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
        }

        public void SelectFromBounds(RectangleF bounds, bool wholly)
        {
            ClearSelection();
            foreach (var layer in Layers)
                foreach (var a in layer.Items)
                    a.Selected = wholly ? bounds.Contains(a.Bounds) : bounds.IntersectsWith(a.Bounds);
        }

        public void CreateAnnotation(AnnotationUI annotation) { CreateAnnotation(annotation, CreateAnnotationMode.Default); }

        public void CreateAnnotation(AnnotationUI annotation, CreateAnnotationMode mode)
        {
            if (annotation == null) return;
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
            var layer = a.Parent;
            a.Remove();
            if (layer != null) UndoManager.Add(() => layer.Items.Add(a), () => layer.Items.Remove(a));
        }

        public void Paste()
        {
            if (!CanPaste()) return;
            CreateAnnotation((AnnotationUI)_clipboard.Clone());
        }

        /// <summary>Loads stored annotations into the layer.</summary>
        public void Load(byte[] data, LayerAnnotation layer, AnnotationDataFormat format)
        {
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
        public static AnnotationData ToData(AnnotationUI a)
        {
            var data = new AnnotationData { Kind = a.GetType().Name, Name = a.Data.Name, Bounds = a.Bounds };
            var text = a as TextAnnotation;
            if (text != null) data.Text = text.Text;
            var layer = a as LayerAnnotation;
            if (layer != null) foreach (var item in layer.Items) data.Items.Add(ToData(item));
            return data;
        }

        public static AnnotationUI FromData(AnnotationData data)
        {
            var type = typeof(AnnotationUI).Assembly.GetType("Atalasoft.Annotate.UI." + data.Kind) ?? typeof(RectangleAnnotation);
            if (!typeof(AnnotationUI).IsAssignableFrom(type)) type = typeof(RectangleAnnotation);
            var a = (AnnotationUI)Activator.CreateInstance(type);
            a.Bounds = data.Bounds;
            a.Data.Name = data.Name;
            var text = a as TextAnnotation;
            if (text != null) text.Text = data.Text;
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
                    using (var sw = new StringWriter(sb)) serializer.Serialize(sw, data);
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
    public interface IAnnotationDataImporter { }

    public class PdfAnnotationDataImporter : IAnnotationDataImporter { }
}

namespace Atalasoft.Annotate.Exporters
{
    public class PdfAnnotationDataExporter
    {
        public bool AlwaysEmbedAnnotationData { get; set; }
        public bool OverwriteExistingAnnotations { get; set; }

        public void ExportOver(Stream pdf, SizeF[] pageSizes, AnnotationUnit unit, Atalasoft.Imaging.Dpi[] resolutions, AnnotationDataCollection data)
        {
            throw new NotImplementedException("PDF annotations: a later issue.");
        }
    }
}

namespace Atalasoft.Annotate.Pdf
{
    public enum PdfMarkupType { Highlight, Squiggly, Strikeout, Underline }

    public class PdfMarkupAnnotation : RectangleAnnotation
    {
        public PdfMarkupAnnotation(object data, PdfMarkupType markupType) { MarkupType = markupType; }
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

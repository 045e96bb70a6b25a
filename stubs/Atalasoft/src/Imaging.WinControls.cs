// Stands in for Atalasoft DotImage's WinForms viewer controls (namespace Atalasoft.Imaging.WinControls)
// as 006's AnnoViewer calls them: an image viewer that draws one frame with a zoom (scrolled when larger
// than the view), a selection rubberband drawn with the mouse, a thumbnail list of the frames of a file
// whose pages are reordered by dragging, printing, and the annotation viewer (Atalasoft.Annotate.UI):
// annotations drawn over the image, made, selected, moved, resized and edited with the mouse, loaded
// from a PDF's own annotations, and burnt into the image. Drawn with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace Atalasoft.Imaging.WinControls
{
    /// <summary>
    /// WinForms viewer controls drawn with System.Drawing. ImageViewer holds one AtalaImage and
    /// converts it to a Bitmap once, when Image is set. It paints that bitmap scaled by Zoom, which
    /// AutoZoom derives from the client size unless the mode is None. AnnotateViewer builds on
    /// ImageViewer: it maps mouse points to image pixels with ToImage and draws the current layer's
    /// annotations in PaintOver under the same scale. ThumbnailView lays its thumbnails out in one
    /// column, each row ThumbnailSize.Height plus 8 pixels tall, and loads each frame as
    /// ThumbnailCollection.Add reports it. ImagePrintDocument prints one image a page, taken from a
    /// GetImage handler or from a collection set beforehand. In this stub, several exposed settings
    /// are stored but never used in drawing, such as Magnifier, the colour profiles, the thumbnail
    /// colours and Margins.
    /// </summary>
    public enum AutoZoomMode { None, BestFit, BestFitShrinkOnly, FitToWidth, FitToHeight }

    public enum AntialiasDisplayMode { None, ScaleToGray, Full }

    public enum MouseToolType { None, Selection, Pan, Zoom }

    public enum ThumbnailSelectionMode { Single, Multiple }

    public enum PrintScaleMode { None, ShrinkToFit, FitToEdges }

    public struct Margin
    {
        public Margin(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
    }

    public class Magnifier
    {
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public Size Size { get; set; }
    }

    public class RubberbandEventArgs : EventArgs { }

    public delegate void RubberbandEventHandler(object sender, RubberbandEventArgs e);

    /// <summary>The selection rectangle drawn with the mouse on a viewer.</summary>
    public class Rubberband
    {
        internal Point Start;
        internal bool Dragging;

        public event RubberbandEventHandler Changed;
        public bool ClickLock { get; set; }
        public bool Visible { get; set; }
        /// <summary>The rectangle drawn, in image pixels.</summary>
        public Rectangle Bounds { get; internal set; }

        public void SetDisplayBounds(RectangleF bounds)
        {
            Bounds = Rectangle.Round(bounds);
            Changed?.Invoke(this, new RubberbandEventArgs());
        }
    }

    /// <summary>A viewer of one frame of an image file, scaled by Zoom or AutoZoom.</summary>
    public class ImageViewer : ScrollableControl
    {
        private AtalaImage _image;
        private Bitmap _bitmap;
        private double _zoom = 1;

        public ImageViewer()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            BackColor = SystemColors.AppWorkspace;
            SetStyle(ControlStyles.Selectable, true);
        }

        public bool AutoDispose { get; set; } = true;
        public bool MouseWheelScrolling { get; set; }
        public AntialiasDisplayMode AntialiasDisplay { get; set; }
        public AutoZoomMode AutoZoom
        {
            get { return _autoZoom; }
            set { _autoZoom = value; Layout(); }
        }
        private AutoZoomMode _autoZoom = AutoZoomMode.BestFit;
        /// <summary>
        /// Only Selection is acted on by this stub's mouse handling; Pan and Zoom do nothing here,
        /// whereas DotImage's viewer pans and zooms the image with them.
        /// </summary>
        public MouseToolType MouseTool { get; set; }
        public Rubberband Selection { get; set; }
        public object DisplayProfile { get; set; }
        public object OutputProfile { get; set; }
        public Magnifier Magnifier { get; } = new Magnifier();
        public SmoothingMode SmoothingMode { get; set; }
        public ToolTip ToolTip { get; set; }
        public List<AtalaImage> Images { get; } = new List<AtalaImage>();

        public double Zoom
        {
            get
            {
                if (AutoZoom == AutoZoomMode.None || _image == null || Width <= 0 || Height <= 0) return _zoom;
                double zx = (double)ClientSize.Width / _image.Width, zy = (double)ClientSize.Height / _image.Height;
                switch (AutoZoom)
                {
                    case AutoZoomMode.FitToWidth: return zx;
                    case AutoZoomMode.FitToHeight: return zy;
                    case AutoZoomMode.BestFitShrinkOnly: return Math.Min(1, Math.Min(zx, zy));
                    default: return Math.Min(zx, zy);
                }
            }
            set { _zoom = value; Layout(); }
        }

        public Dpi Resolution { get { return _image == null ? new Dpi(96, 96, ResolutionUnit.DotsPerInch) : _image.Resolution; } }

        public AtalaImage Image
        {
            get { return _image; }
            set
            {
                if (AutoDispose && _image != null && _image != value) _image.Dispose();
                _image = value;
                if (_bitmap != null) _bitmap.Dispose();
                _bitmap = value == null ? null : value.ToBitmap();
                Images.Clear();
                if (value != null) Images.Add(value);
                Layout();
            }
        }

        public void Open(string fileName, int frame) { Image = new AtalaImage(fileName, frame, null); }

        public virtual void Open(string fileName, int frame, bool newFile) { Open(fileName, frame); }

        public virtual void Open(Stream stream, int frame, bool newFile) { Image = new AtalaImage(stream, frame, null); }

        /// <summary>The scroll area follows the zoomed image.</summary>
        private void Layout()
        {
            var size = _image == null || AutoZoom != AutoZoomMode.None ? Size.Empty : new Size((int)(_image.Width * Zoom), (int)(_image.Height * Zoom));
            if (AutoScrollMinSize != size) AutoScrollMinSize = size;
            Invalidate();
        }

        /// <summary>A point of the control in image pixels.</summary>
        internal PointF ToImage(Point p)
        {
            double z = Zoom;
            return new PointF((float)((p.X - AutoScrollPosition.X) / z), (float)((p.Y - AutoScrollPosition.Y) / z));
        }

        /// <summary>Draws over the image, in image pixels.</summary>
        protected virtual void PaintOver(Graphics g) { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_bitmap == null) return;
            double z = Zoom;
            var g = e.Graphics;
            g.InterpolationMode = AntialiasDisplay == AntialiasDisplayMode.None ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            g.DrawImage(_bitmap, new Rectangle(0, 0, (int)(_bitmap.Width * z), (int)(_bitmap.Height * z)));
            g.ScaleTransform((float)z, (float)z);
            PaintOver(g);
            if (Selection != null && Selection.Visible && !Selection.Bounds.IsEmpty)
                using (var pen = new Pen(Color.Black, (float)(1 / z)) { DashStyle = DashStyle.Dash })
                    g.DrawRectangle(pen, Selection.Bounds);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (MouseTool == MouseToolType.Selection && Selection != null && e.Button == MouseButtons.Left)
            {
                Selection.Dragging = true;
                Selection.Start = Point.Round(ToImage(e.Location));
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Selection != null && Selection.Dragging)
            {
                var p = Point.Round(ToImage(e.Location));
                Selection.Bounds = Rectangle.FromLTRB(Math.Min(p.X, Selection.Start.X), Math.Min(p.Y, Selection.Start.Y), Math.Max(p.X, Selection.Start.X), Math.Max(p.Y, Selection.Start.Y));
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Selection != null && Selection.Dragging)
            {
                Selection.Dragging = false;
                Invalidate();
                if (!Selection.Bounds.IsEmpty) Selection.SetDisplayBounds(Selection.Bounds);
            }
            base.OnMouseUp(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }
    }

    /// <summary>One thumbnail: a frame of a file.</summary>
    public class Thumbnail
    {
        public Thumbnail(string filePath, int frameIndex) { FilePath = filePath; FrameIndex = frameIndex; }
        public string FilePath { get; }
        public int FrameIndex { get; internal set; }
        public AtalaImage Image { get; set; }
        public bool Selected { get; set; }
    }

    public class ThumbnailEventArgs : EventArgs
    {
        public ThumbnailEventArgs(Thumbnail thumbnail) { Thumbnail = thumbnail; }
        public Thumbnail Thumbnail { get; }
    }

    public delegate void ThumbnailEventHandler(object sender, ThumbnailEventArgs e);

    public class ThumbnailDropEventArgs : EventArgs
    {
        public ThumbnailDropEventArgs(int insertIndex) { InsertIndex = insertIndex; }
        public int InsertIndex { get; }
    }

    public delegate void ThumbnailDropEventHandler(object sender, ThumbnailDropEventArgs e);

    public class ThumbnailCollection : List<Thumbnail>
    {
        private readonly ThumbnailView _view;
        internal ThumbnailCollection(ThumbnailView view) { _view = view; }

        /// <summary>Adds one frame, or every frame of the file for frame index -1.</summary>
        public void Add(string fileName, int frameIndex, string text, string toolTip)
        {
            if (frameIndex < 0)
            {
                int frames;
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    frames = Codec.RegisteredDecoders.GetImageInfo(fs).FrameCount;
                for (int i = 0; i < frames; i++) Add(fileName, i, text, toolTip);
                return;
            }
            var thumbnail = new Thumbnail(fileName, frameIndex);
            Add(thumbnail);
            _view.Created(thumbnail);
        }

        public new void Clear()
        {
            base.Clear();
            _view.Invalidate();
        }
    }

    public class SelectedThumbnailCollection
    {
        private readonly ThumbnailView _view;
        internal SelectedThumbnailCollection(ThumbnailView view) { _view = view; }
        public int Count { get { return _view.Items.FindAll(t => t.Selected).Count; } }
        public void Clear() { foreach (var t in _view.Items) t.Selected = false; }
    }

    /// <summary>
    /// A column of thumbnails of the frames of files; a click selects one. Dragging a thumbnail raises
    /// ItemDrag and, where it is dropped, ThumbnailDrop with the place it takes (the list is reordered
    /// first when AutoDragDrop is set).
    /// </summary>
    public class ThumbnailView : ScrollableControl
    {
        private int _pressed = -1;
        private Point _pressedAt;
        private bool _dragging;

        public ThumbnailView()
        {
            Items = new ThumbnailCollection(this);
            SelectedItems = new SelectedThumbnailCollection(this);
            DoubleBuffered = true;
            AutoScroll = true;
        }

        public event EventHandler SelectedIndexChanged;
        public event ThumbnailDropEventHandler ThumbnailDrop;
        public event ThumbnailEventHandler ThumbnailCreated;
        public event ItemDragEventHandler ItemDrag;

        public ThumbnailCollection Items { get; }
        public SelectedThumbnailCollection SelectedItems { get; }
        public ThumbnailSelectionMode SelectionMode { get; set; }
        public Size ThumbnailSize
        {
            get { return _thumbnailSize; }
            set { _thumbnailSize = value; Invalidate(); }
        }
        private Size _thumbnailSize = new Size(100, 100);
        public bool AutoDragDrop { get; set; }
        public Color DragSelectionColor { get; set; }
        public Color HighlightBackgroundColor { get; set; }
        public Color HighlightTextColor { get; set; }
        public string LoadErrorMessage { get; set; }
        public Margin Margins { get; set; }
        public Color SelectionRectangleBackColor { get; set; }
        public DashStyle SelectionRectangleDashStyle { get; set; }
        public Color SelectionRectangleLineColor { get; set; }
        public Image ThumbnailBackground { get; set; }
        public Point ThumbnailOffset { get; set; }
        public Thumbnail FocusedItem { get; private set; }

        public int[] SelectedIndices
        {
            get
            {
                var list = new List<int>();
                for (int i = 0; i < Items.Count; i++) if (Items[i].Selected) list.Add(i);
                return list.ToArray();
            }
        }

        private int Pitch { get { return ThumbnailSize.Height + 8; } }

        public bool IsVisible(Thumbnail item)
        {
            int top = Items.IndexOf(item) * Pitch + AutoScrollPosition.Y;
            return top >= 0 && top + Pitch <= ClientSize.Height;
        }

        public void ScrollTo(Thumbnail item)
        {
            AutoScrollPosition = new Point(0, Math.Max(0, Items.IndexOf(item) * Pitch));
            Invalidate();
        }

        internal void Created(Thumbnail thumbnail)
        {
            try { thumbnail.Image = new AtalaImage(thumbnail.FilePath, thumbnail.FrameIndex, null); } catch (Exception) { }
            ThumbnailCreated?.Invoke(this, new ThumbnailEventArgs(thumbnail));
            AutoScrollMinSize = new Size(0, Items.Count * Pitch);
            Invalidate();
        }

        /// <summary>The thumbnail under a point of the control, or -1.</summary>
        private int IndexAt(Point p)
        {
            int index = (p.Y - AutoScrollPosition.Y) / Pitch;
            return index >= 0 && index < Items.Count ? index : -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            _pressed = e.Button == MouseButtons.Left ? IndexAt(e.Location) : -1;
            _pressedAt = e.Location;
            _dragging = false;
            if (_pressed >= 0 && !Items[_pressed].Selected)
            {
                foreach (var t in Items) t.Selected = false;
                Items[_pressed].Selected = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_pressed >= 0 && !_dragging && Math.Abs(e.Y - _pressedAt.Y) > SystemInformation.DragSize.Height)
            {
                _dragging = true;
                ItemDrag?.Invoke(this, new ItemDragEventArgs(MouseButtons.Left, Items[_pressed]));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_dragging)
            {
                _dragging = false;
                // The gap nearest the drop point, in the list as it stands; the thumbnail then takes
                // that place in the list without it.
                int gap = Math.Max(0, Math.Min(Items.Count, (e.Y - AutoScrollPosition.Y + Pitch / 2) / Pitch));
                int insert = gap > _pressed ? gap - 1 : gap;
                if (AutoDragDrop && insert != _pressed)
                {
                    var moved = Items[_pressed];
                    Items.RemoveAt(_pressed);
                    Items.Insert(insert, moved);
                    // The pages of the file move with their thumbnails.
                    int frame = 0;
                    foreach (var t in Items) if (t.FilePath == moved.FilePath) t.FrameIndex = frame++;
                }
                _pressed = -1;
                Invalidate();
                ThumbnailDrop?.Invoke(this, new ThumbnailDropEventArgs(insert));
                return;
            }
            int index = IndexAt(e.Location);
            if (_pressed >= 0 && index == _pressed)
            {
                foreach (var t in Items) t.Selected = false;
                Items[index].Selected = true;
                FocusedItem = Items[index];
                Invalidate();
                base.OnMouseUp(e);
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                _pressed = -1;
                return;
            }
            _pressed = -1;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < Items.Count; i++)
            {
                var t = Items[i];
                var cell = new Rectangle(4, i * Pitch + 4 + AutoScrollPosition.Y, ThumbnailSize.Width, ThumbnailSize.Height);
                if (!cell.IntersectsWith(e.ClipRectangle)) continue;
                if (t.Selected) e.Graphics.FillRectangle(SystemBrushes.Highlight, Rectangle.Inflate(cell, 3, 3));
                if (t.Image == null || t.Image.IsDisposed) continue;
                using (var bmp = t.Image.ToBitmap())
                {
                    double scale = Math.Min((double)cell.Width / bmp.Width, (double)cell.Height / bmp.Height);
                    e.Graphics.DrawImage(bmp, cell.X, cell.Y, (int)(bmp.Width * scale), (int)(bmp.Height * scale));
                }
                e.Graphics.DrawString((i + 1).ToString(), Font, Brushes.Black, cell.Right + 4, cell.Y);
            }
        }
    }

    public class PrintImageEventArgs : EventArgs
    {
        public int ImageIndex { get; internal set; }
        public AtalaImage Image { get; set; }
        public bool HasMorePages { get; set; }
    }

    public delegate void PrintImageEventHandler(object sender, PrintImageEventArgs e);

    /// <summary>Prints the frames of an image collection, one a page.</summary>
    public class ImagePrintDocument : PrintDocument
    {
        private ImageCollection _images;
        private int _index;

        /// <summary>
        /// This stub ignores the image argument and prints only what SetImagesFromImageCollection
        /// or a GetImage handler supplies, whereas DotImage's ImagePrintDocument prints the image
        /// it is constructed with.
        /// </summary>
        public ImagePrintDocument(AtalaImage image) { }

        public event PrintImageEventHandler GetImage;
        public PrintScaleMode ScaleMode { get; set; }

        public void SetImagesFromImageCollection(ImageCollection images) { _images = images; }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            _index = PrinterSettings.PrintRange == PrintRange.SomePages ? PrinterSettings.FromPage - 1 : 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            var args = new PrintImageEventArgs { ImageIndex = _index, HasMorePages = _images != null && _index < _images.Count - 1 };
            if (GetImage != null) GetImage(this, args);
            else if (_images != null) args.Image = _images.GetImage(_index);
            if (args.Image != null)
            {
                using (var bmp = args.Image.ToBitmap())
                {
                    var area = e.MarginBounds;
                    double scale = ScaleMode == PrintScaleMode.None ? 1 : Math.Min((double)area.Width / bmp.Width, (double)area.Height / bmp.Height);
                    if (ScaleMode == PrintScaleMode.ShrinkToFit) scale = Math.Min(1, scale);
                    e.Graphics.DrawImage(bmp, area.X, area.Y, (int)(bmp.Width * scale), (int)(bmp.Height * scale));
                }
            }
            _index++;
            e.HasMorePages = args.HasMorePages;
            base.OnPrintPage(e);
        }
    }
}

namespace Atalasoft.Annotate.UI
{
    using Atalasoft.Imaging;
    using Atalasoft.Imaging.WinControls;

    /// <summary>
    /// An image viewer with annotations laid over the image. In Author mode a click selects the
    /// annotation under the mouse, a drag moves it (or resizes it from its lower right corner), a
    /// double click edits a text; an annotation created without a place is drawn with the mouse.
    /// </summary>
    public class AnnotateViewer : ImageViewer
    {
        private AnnotationUI _drawing;
        private PointF _drawStart;
        private bool _drawStarted;
        private AnnotationUI _dragged;
        private PointF _dragStart;
        private RectangleF _dragBounds;
        private bool _resizing;
        private bool _moved;
        private TextBox _editor;

        public AnnotateViewer()
        {
            Annotations = new AnnotationController(this);
            Annotations.AnnotationCreated += (s, e) => AnnotationCreated?.Invoke(this, e);
            Annotations.UndoManager.UndoListChanged += (s, e) => Invalidate();
        }

        public event AnnotationEventHandler AnnotationCreated;
        public event AnnotationEventHandler AnnotationMoved;
        public event AnnotationEventHandler AnnotationResized;
        public event AnnotationEventHandler AnnotationRotated;
        public event AnnotationEventHandler AnnotationClicked;

        public AnnotationController Annotations { get; }
        public UndoManager UndoManager { get; } = new UndoManager();
        public UndoManager Undos { get { return UndoManager; } }
        public List<Atalasoft.Annotate.Importers.IAnnotationDataImporter> DataImporters { get; } = new List<Atalasoft.Annotate.Importers.IAnnotationDataImporter>();
        public AnnotateInteractMode InteractMode { get; set; } = AnnotateInteractMode.Author;
        public AnnotationUnit Units { get; set; } = AnnotationUnit.Pixel;
        public object DefaultSecurity { get; set; }
        public float RotationSnapInterval { get; set; }
        public float RotationSnapThreshold { get; set; }

        public new MouseToolType MouseTool
        {
            get { return base.MouseTool; }
            set
            {
                base.MouseTool = value;
                if (value == MouseToolType.Selection && Selection == null) Selection = new Rubberband();
            }
        }

        /// <summary>Opens a frame with one annotation layer, holding what an importer finds on that page.</summary>
        public override void Open(string fileName, int frame, bool newFile)
        {
            base.Open(fileName, frame, newFile);
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) NewLayer(fs, frame);
        }

        public override void Open(Stream stream, int frame, bool newFile)
        {
            base.Open(stream, frame, newFile);
            NewLayer(stream, frame);
        }

        private void NewLayer(Stream stream, int frame)
        {
            EndEdit();
            _drawing = null;
            Annotations.Layers.Clear();
            var layer = new LayerAnnotation();
            Annotations.Layers.Add(layer);
            // The annotations come from the first importer that finds any on the page.
            foreach (var importer in DataImporters)
            {
                var found = importer.Import(stream, frame, Image == null ? 96 : Image.Resolution.X);
                foreach (var a in found) layer.Items.Add(a);
                if (found.Count > 0) break;
            }
            stream.Position = 0;
        }

        /// <summary>The next drag on the viewer gives the annotation its place.</summary>
        internal void BeginDrawing(AnnotationUI annotation)
        {
            _drawing = annotation;
            _drawStarted = false;
            Cursor = Cursors.Cross;
        }

        /// <summary>Burns the annotations into the image, which then holds them instead of the layer.</summary>
        public void Burn()
        {
            EndEdit();
            if (Image == null || Annotations.CurrentLayer == null) return;
            var layer = Annotations.CurrentLayer;
            var removed = new List<AnnotationUI>(layer.Items);
            if (removed.Count == 0) return;
            AtalaImage burnt;
            using (var bmp = new Bitmap(Image.Width, Image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp))
                using (var page = Image.ToBitmap())
                {
                    g.DrawImage(page, 0, 0, Image.Width, Image.Height);
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    foreach (var a in removed) AnnotationPainter.Draw(g, a, Image.Resolution.X);
                }
                burnt = Atalasoft.Imaging.Codec.Gdi.FromBitmap(bmp);
            }
            burnt.Resolution = Image.Resolution;
            var before = Image;
            Image = burnt;
            foreach (var a in removed) layer.Items.Remove(a);
            Annotations.UndoManager.Add(() => { Image = before; foreach (var a in removed) layer.Items.Add(a); },
                                        () => { Image = burnt; foreach (var a in removed) layer.Items.Remove(a); });
        }

        protected override void PaintOver(Graphics g)
        {
            var layer = Annotations.CurrentLayer;
            if (layer == null) return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            double resolution = Image == null ? 96 : Image.Resolution.X;
            foreach (var a in layer.Items) AnnotationPainter.Draw(g, a, resolution);
            float handle = (float)(8 / Zoom);
            foreach (var a in layer.Items) if (a.Selected) AnnotationPainter.DrawSelection(g, a, handle);
            if (_drawing != null && _drawStarted) AnnotationPainter.Draw(g, _drawing, resolution);
        }

        private AnnotationUI HitTest(PointF p)
        {
            var layer = Annotations.CurrentLayer;
            if (layer == null) return null;
            float slack = (float)(4 / Zoom);
            for (int i = layer.Items.Count - 1; i >= 0; i--)
                if (RectangleF.Inflate(AnnotationPainter.Normal(layer.Items[i].Bounds), slack, slack).Contains(p)) return layer.Items[i];
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            EndEdit();
            var p = ToImage(e.Location);
            if (e.Button == MouseButtons.Left && _drawing != null)
            {
                _drawStart = p;
                _drawStarted = true;
                _drawing.Bounds = new RectangleF(p, SizeF.Empty);
            }
            else if (e.Button == MouseButtons.Left && InteractMode == AnnotateInteractMode.Author)
            {
                var hit = HitTest(p);
                if ((ModifierKeys & Keys.Control) == 0) foreach (var a in Annotations.SelectedAnnotations) if (a != hit) a.Selected = false;
                if (hit != null)
                {
                    hit.Selected = true;
                    _dragged = hit;
                    _dragStart = p;
                    _dragBounds = hit.Bounds;
                    var b = AnnotationPainter.Normal(hit.Bounds);
                    float handle = (float)(8 / Zoom);
                    _resizing = Math.Abs(p.X - b.Right) <= handle && Math.Abs(p.Y - b.Bottom) <= handle;
                    _moved = false;
                    AnnotationClicked?.Invoke(this, new AnnotationEventArgs(hit));
                }
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var p = ToImage(e.Location);
            if (_drawing != null && _drawStarted)
            {
                _drawing.Bounds = RectangleF.FromLTRB(_drawStart.X, _drawStart.Y, p.X, p.Y);
                Invalidate();
            }
            else if (_dragged != null && e.Button == MouseButtons.Left)
            {
                float dx = p.X - _dragStart.X, dy = p.Y - _dragStart.Y;
                _dragged.Bounds = _resizing
                    ? new RectangleF(_dragBounds.X, _dragBounds.Y, Math.Max(1, _dragBounds.Width + dx), Math.Max(1, _dragBounds.Height + dy))
                    : new RectangleF(_dragBounds.X + dx, _dragBounds.Y + dy, _dragBounds.Width, _dragBounds.Height);
                _moved = true;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_drawing != null && _drawStarted)
            {
                var a = _drawing;
                _drawing = null;
                Cursor = Cursors.Default;
                // Lines keep the direction they were drawn in; other kinds are put upright. A click
                // without a drag gives a place of a default size.
                var b = a is LineAnnotation ? a.Bounds : AnnotationPainter.Normal(a.Bounds);
                if (Math.Abs(b.Width) < 3 && Math.Abs(b.Height) < 3) b = new RectangleF(_drawStart, new SizeF(Image.Width / 5f, Image.Height / 12f));
                a.Bounds = b;
                Annotations.Add(a);
                Invalidate();
            }
            else if (_dragged != null)
            {
                var a = _dragged;
                _dragged = null;
                if (_moved)
                {
                    RectangleF before = _dragBounds, after = a.Bounds;
                    Annotations.UndoManager.Add(() => { a.Bounds = before; }, () => { a.Bounds = after; });
                    if (_resizing) AnnotationResized?.Invoke(this, new AnnotationEventArgs(a));
                    else AnnotationMoved?.Invoke(this, new AnnotationEventArgs(a));
                }
            }
            base.OnMouseUp(e);
            BeginEditOfNew();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            var text = HitTest(ToImage(e.Location)) as TextAnnotation;
            if (text != null) { text.EditMode = true; BeginEditOfNew(); }
            base.OnMouseDoubleClick(e);
        }

        /// <summary>A text annotation put in edit mode gets a text box over it; leaving the box keeps the text.</summary>
        private void BeginEditOfNew()
        {
            var layer = Annotations.CurrentLayer;
            if (layer == null || _editor != null) return;
            TextAnnotation text = null;
            foreach (var a in layer.Items) if (a is TextAnnotation && ((TextAnnotation)a).EditMode) text = (TextAnnotation)a;
            if (text == null || !IsHandleCreated) return;
            var b = AnnotationPainter.Normal(text.Bounds);
            double z = Zoom;
            _editor = new TextBox
            {
                Multiline = true,
                Text = text.Text,
                Tag = text,
                Bounds = new Rectangle((int)(b.X * z) + AutoScrollPosition.X, (int)(b.Y * z) + AutoScrollPosition.Y, Math.Max(40, (int)(b.Width * z)), Math.Max(20, (int)(b.Height * z)))
            };
            _editor.Leave += (s, e) => EndEdit();
            Controls.Add(_editor);
            _editor.Focus();
        }

        private void EndEdit()
        {
            if (_editor == null) return;
            var editor = _editor;
            _editor = null;
            var text = (TextAnnotation)editor.Tag;
            string before = text.Text, after = editor.Text;
            text.EditMode = false;
            Controls.Remove(editor);
            editor.Dispose();
            if (before != after)
            {
                text.Text = after;
                Annotations.UndoManager.Add(() => { text.Text = before; }, () => { text.Text = after; });
            }
            Invalidate();
        }
    }
}

// Stands in for Atalasoft DotImage's WinForms viewer controls (namespace Atalasoft.Imaging.WinControls)
// as 006's AnnoViewer calls them: an image viewer that draws one frame with a zoom, a selection
// rubberband, a thumbnail list of the frames of a file, and printing. Drawn with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace Atalasoft.Imaging.WinControls
{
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
        public event RubberbandEventHandler Changed;
        public bool ClickLock { get; set; }
        public bool Visible { get; set; }
        public Rectangle Bounds { get; private set; }

        public void SetDisplayBounds(RectangleF bounds)
        {
            Bounds = Rectangle.Round(bounds);
            Changed?.Invoke(this, new RubberbandEventArgs());
        }
    }

    /// <summary>A viewer of one frame of an image file, scaled by Zoom or AutoZoom.</summary>
    public class ImageViewer : Control
    {
        private AtalaImage _image;
        private Bitmap _bitmap;
        private double _zoom = 1;

        public ImageViewer()
        {
            DoubleBuffered = true;
            BackColor = SystemColors.AppWorkspace;
        }

        public bool AutoDispose { get; set; } = true;
        public bool MouseWheelScrolling { get; set; }
        public AntialiasDisplayMode AntialiasDisplay { get; set; }
        public AutoZoomMode AutoZoom { get; set; } = AutoZoomMode.BestFit;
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
                double zx = (double)Width / _image.Width, zy = (double)Height / _image.Height;
                switch (AutoZoom)
                {
                    case AutoZoomMode.FitToWidth: return zx;
                    case AutoZoomMode.FitToHeight: return zy;
                    case AutoZoomMode.BestFitShrinkOnly: return Math.Min(1, Math.Min(zx, zy));
                    default: return Math.Min(zx, zy);
                }
            }
            set { _zoom = value; Invalidate(); }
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
                Invalidate();
            }
        }

        public void Open(string fileName, int frame) { Image = new AtalaImage(fileName, frame, null); }

        public virtual void Open(string fileName, int frame, bool newFile) { Open(fileName, frame); }

        public virtual void Open(Stream stream, int frame, bool newFile) { Image = new AtalaImage(stream, frame, null); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_bitmap == null) return;
            double z = Zoom;
            e.Graphics.InterpolationMode = AntialiasDisplay == AntialiasDisplayMode.None ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
            e.Graphics.DrawImage(_bitmap, new Rectangle(0, 0, (int)(_bitmap.Width * z), (int)(_bitmap.Height * z)));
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
        public int FrameIndex { get; }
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

    /// <summary>A column of thumbnails of the frames of files; a click selects one.</summary>
    public class ThumbnailView : Control
    {
        public ThumbnailView()
        {
            Items = new ThumbnailCollection(this);
            SelectedItems = new SelectedThumbnailCollection(this);
            DoubleBuffered = true;
        }

        public event EventHandler SelectedIndexChanged;
        public event ThumbnailDropEventHandler ThumbnailDrop;
        public event ThumbnailEventHandler ThumbnailCreated;
        public event ItemDragEventHandler ItemDrag;

        public ThumbnailCollection Items { get; }
        public SelectedThumbnailCollection SelectedItems { get; }
        public ThumbnailSelectionMode SelectionMode { get; set; }
        public Size ThumbnailSize { get; set; } = new Size(100, 100);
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
            int top = Items.IndexOf(item) * Pitch;
            return top >= 0 && top + Pitch <= Height;
        }

        public void ScrollTo(Thumbnail item) { Invalidate(); }

        internal void Created(Thumbnail thumbnail)
        {
            try { thumbnail.Image = new AtalaImage(thumbnail.FilePath, thumbnail.FrameIndex, null); } catch (Exception) { }
            ThumbnailCreated?.Invoke(this, new ThumbnailEventArgs(thumbnail));
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            int index = e.Y / Pitch;
            if (index >= 0 && index < Items.Count)
            {
                foreach (var t in Items) t.Selected = false;
                Items[index].Selected = true;
                FocusedItem = Items[index];
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
            base.OnMouseClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < Items.Count; i++)
            {
                var t = Items[i];
                var cell = new Rectangle(4, i * Pitch + 4, ThumbnailSize.Width, ThumbnailSize.Height);
                if (t.Selected) e.Graphics.FillRectangle(SystemBrushes.Highlight, Rectangle.Inflate(cell, 3, 3));
                if (t.Image == null || t.Image.IsDisposed) continue;
                using (var bmp = t.Image.ToBitmap())
                {
                    double scale = Math.Min((double)cell.Width / bmp.Width, (double)cell.Height / bmp.Height);
                    e.Graphics.DrawImage(bmp, cell.X, cell.Y, (int)(bmp.Width * scale), (int)(bmp.Height * scale));
                }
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
    using Atalasoft.Imaging.WinControls;

    /// <summary>An image viewer with annotations laid over the image.</summary>
    public class AnnotateViewer : ImageViewer
    {
        public AnnotateViewer()
        {
            Annotations = new AnnotationController();
            Annotations.AnnotationCreated += (s, e) => AnnotationCreated?.Invoke(this, e);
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

        /// <summary>Opens a frame; a new file starts with one empty annotation layer.</summary>
        public override void Open(string fileName, int frame, bool newFile)
        {
            base.Open(fileName, frame, newFile);
            NewLayer();
        }

        public override void Open(Stream stream, int frame, bool newFile)
        {
            base.Open(stream, frame, newFile);
            NewLayer();
        }

        private void NewLayer()
        {
            Annotations.Layers.Clear();
            Annotations.Layers.Add(new LayerAnnotation());
        }

        /// <summary>Burns the annotations into the image. Drawing annotations belongs to a later issue.</summary>
        public void Burn()
        {
            throw new NotImplementedException("Burning annotations: a later issue.");
        }
    }
}

// Stands in for the product's image-control library (Simple.ImageControls), not in the repo: the
// WPF image editor that ImageViewer hosts, its browser data, twips conversion, the ActiveX helpers
// and COM registration. WPF and COM don't run on Mono and the editor isn't rebuilt here: it keeps the
// state ImageViewer reads and writes, and what only the WPF editor does (zoom, display, zones, burning
// annotations and saving) throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Simple.FileFunctions;

namespace Simple.ImageControls
{
    /// <summary>Makes the WPF application objects the hosted windows need. Nothing to set up here.</summary>
    public static class WpfHost
    {
        public static void Initialize() { }
    }

    /// <summary>Twips (1/1440 inch) of a VB6-style host to screen pixels.</summary>
    public static class Screen
    {
        private static float Dpi(bool x)
        {
            try
            {
                using (var g = Graphics.FromHwnd(IntPtr.Zero)) { return x ? g.DpiX : g.DpiY; }
            }
            catch { return 96f; }
        }

        public static double TwipsToPixelsX(int twips) { return twips * Dpi(true) / 1440.0; }

        public static double TwipsToPixelsY(int twips) { return twips * Dpi(false) / 1440.0; }
    }

    public static class ActiveXControlHelpers
    {
        public static int GetOleColorFromColor(Color color) { return ColorTranslator.ToOle(color); }

        public static Color GetColorFromOleColor(int oleColor) { return ColorTranslator.FromOle(oleColor); }

        /// <summary>Gives the control the focus when the host activates it.</summary>
        public static void HandleFocus(System.Windows.Forms.UserControl control)
        {
            if (!control.ContainsFocus) { control.Focus(); }
        }

        /// <summary>Hooks the handler to LostFocus of the control and of every child it holds.</summary>
        public static void WireUpHandlers(System.Windows.Forms.Control control, EventHandler handler)
        {
            if (control == null) { return; }
            control.LostFocus += handler;
            foreach (System.Windows.Forms.Control child in control.Controls) { WireUpHandlers(child, handler); }
        }
    }

    /// <summary>COM registration of the ActiveX controls. There is no COM here: nothing is written.</summary>
    public static class ComRegistration
    {
        public static void RegisterControl(Type t) { }

        public static void UnregisterControl(Type t) { }
    }

    public class MenuModel
    {
        public Visibility MenuVisibility { get; set; } = Visibility.Visible;
    }

    public class WpfImageViewerModel
    {
        public Atalasoft.Imaging.AtalaImage Image { get; set; }
        public Atalasoft.Imaging.Wpf.AutoZoomMode AutoZoom { get; set; }
    }

    public class AnnotationViewerModel
    {
        public WpfImageViewerModel ImageViewer { get; } = new WpfImageViewerModel();
    }

    public class FileModel
    {
        /// <summary>What the editor shows and how: files, page, zoom, mouse mode and selection.</summary>
        public class BrowserData
        {
            public delegate void SelectionRectDrawnHandler();
            public delegate void OCRZoneChangedHandler(int x, int y, int w, int h, int fieldNum);
            public delegate void FileChangedHandler(string newFile);
            public delegate void PageChangedHandler(int newPage);
            public delegate void FileListUpdatedHandler();
            public delegate void OCRClickHandler(string result);
            public delegate void ChangedEventHandler();

            public event SelectionRectDrawnHandler SelectionRectDrawn;
            public event OCRZoneChangedHandler OCRZoneChanged;
            public event FileChangedHandler FileChanged;
            public event PageChangedHandler PageChanged;
            public event FileListUpdatedHandler FileListUpdated;
            public event OCRClickHandler OCRClickDone;
            public event ChangedEventHandler Changed;

            public MenuModel Menu { get; } = new MenuModel();
            public AnnotationViewerModel ataAnno { get; } = new AnnotationViewerModel();
            public object ataThumbFolder { get; set; }
            public object annoEdit { get; set; } = new Simple.ImageEdit.FileClient();
            public bool Modified { get; set; }
            public string DisplayFile { get; set; } = string.Empty;
            public string DisplayFolder { get; set; } = string.Empty;
            public List<string> CurrentFileList { get; } = new List<string>();
            public int SaveResolution { get; set; } = 300;
            public int RenderResolution { get; set; } = 200;
            public int SelX { get; set; }
            public int SelY { get; set; }
            public int SelWidth { get; set; }
            public int SelHeight { get; set; }
            public double PageZoom { get; set; } = 1.0;
            public string PdfPassword { get; set; } = string.Empty;
            public bool ProcessingInBackground { get; set; }
            public string ExtensionFilter { get; set; } = string.Empty;
            public string TextFileExtension { get; set; } = "txt";
            public bool FineReaderLicensed { get; set; }
            public string WebViewerFileTypes { get; set; } = string.Empty;
            public bool OCRClickMode { get; set; }
            public bool MouseZoom { get; set; }
            public bool MouseSelect { get; set; }
            public bool MousePan { get; set; }
            public bool MouseNone { get; set; }

            private const string WpfOnly = "The WPF image editor doesn't run on Mono and isn't rebuilt here.";

            public string[] GetFileList() { return CurrentFileList.ToArray(); }
            public void CancelCurrentOp() { ProcessingInBackground = false; }
            public void ZoomTo(int x, int y, int w, int h) { throw new NotSupportedException(WpfOnly); }
            public void Exit(object sender, EventArgs e) { }
            public void BurnAnnotations(bool newOnly) { throw new NotSupportedException(WpfOnly); }
            public void BurnAnnotationsAsync() { throw new NotSupportedException(WpfOnly); }
            public void ShowImageViewer() { }
            public void RefreshFile() { throw new NotSupportedException(WpfOnly); }
            public void RefreshPage() { throw new NotSupportedException(WpfOnly); }
            public void AddRectangles(string[] coordinates) { throw new NotSupportedException(WpfOnly); }
            public void Save(bool force, bool burn, bool burnNew) { throw new NotSupportedException(WpfOnly); }
        }
    }

    /// <summary>The WPF image editor control.</summary>
    public class ImageEditor : System.Windows.Controls.UserControl
    {
        private readonly Dictionary<string, string> _layouts = new Dictionary<string, string>();

        public FileModel.BrowserData bd { get; } = new FileModel.BrowserData();
        public string Image { get; set; } = string.Empty;
        public int PageCount { get; set; }
        public int PageNumber { get; set; }

        public void SaveLayout(string name) { _layouts[name ?? string.Empty] = GetLayoutString(false); }
        public void LoadLayout(string name) { }
        public string GetLayoutString(bool base64) { return string.Empty; }
        public void ClearDisplay(bool clearFolder)
        {
            Image = string.Empty;
            bd.DisplayFile = string.Empty;
            if (clearFolder) { bd.DisplayFolder = string.Empty; bd.CurrentFileList.Clear(); }
        }
    }
}

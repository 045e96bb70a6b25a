/*
 * Declares the COM surface of the viewer and interop user controls. Two dual interfaces carry the
 * properties and methods, and two dispatch-only interfaces list callback members. An enum gives
 * the integer codes for annotation kinds. Each interface is pinned by a Guid and each member by a
 * DispId, so COM clients bind to those fixed numbers. DispIds restart at 1 in every interface, so
 * the same number can mean different members across them.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Simple.FileFunctions;

namespace Simple.FileEditor.Client
{
    /// <summary>
    /// Values are assigned explicitly, so each kind keeps its integer code even if members are
    /// reordered. Codes run from 0 to 14 without gaps.
    /// </summary>
    public enum AnnotationType
    {
        Callout = 0,
        Line = 1,
        Lines = 2,
        Ellipse = 3,
        Rectangle = 4,
        Freehand = 5,
        RectangleHighlighter = 6,
        FreehandHighlighter = 7,
        EmbeddedImage = 8,
        ReferencedImage = 9,
        Polygon = 10,
        Text = 11,
        StickyNote = 12,
        Redaction = 13,
        RubberStamp = 14
    }
    /// <summary>
    /// Dual interface: callers may bind through the vtable or through IDispatch with the DispIds
    /// below. Changing this Guid, a DispId or the member order breaks clients already built against
    /// it.
    /// </summary>
    [Guid("f77fd38d-ecd5-4d65-8484-a5a84294636d")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAnnotationViewer
    {
        [DispId(1)]
        bool Visible { get; set; }
        [DispId(2)]
        bool Enabled { get; set; }
        [DispId(3)]
        int ForegroundColor { get; set; }
        [DispId(4)]
        int BackgroundColor { get; set; }
        [DispId(5)]
        Image BackgroundImage { get; set; }
        [DispId(6)]
        void Refresh();
        [DispId(7)]
        string Image { get; set; }
        [DispId(8)]
        int PageNumber { get; set; }
        [DispId(9)]
        int PageCount { get; }
        [DispId(10)]
        double PageZoom { get; set; }
        [DispId(11)]
        string PDFPassword { get; set; }
        [DispId(12)]
        bool ShowThumbs { get; set; }
        [DispId(13)]
        void ZoomFit();
        [DispId(14)]
        void ZoomWidth();
        [DispId(15)]
        void RefreshPage();
        /// <summary>
        /// The default value is exposed to COM as an optional parameter, so a caller may omit it
        /// and gets false.
        /// </summary>
        [DispId(16)]
        void PrintFile(bool showDialog = false);
        [DispId(17)]
        bool Modified { get; set; }
        [DispId(18)]
        void Save();
        [DispId(19)]
        int ThumbPanelWidth { get; set; }
        [DispId(20)]
        int ThumbnailSize { get; set; }
        [DispId(21)]
        void BurnAnnotations();
        [DispId(22)]
        int left { get; set; }
        [DispId(23)]
        int top { get; set; }
        [DispId(24)]
        int width { get; set; }
        [DispId(25)]
        int height { get; set; }
        [DispId(26)]
        int ColorDepth { get; }
    }

    /// <summary>
    /// Dispatch-only and ComVisible, so members are reached solely through IDispatch by DispId.
    /// Click and DblClick use DispIds 1 and 2, as in the control events interface below. Changed is
    /// 3 here but 11 there.
    /// </summary>
    [Guid("2e27ff73-0a73-4eda-8aef-3d5ca6c36b7d")]
        [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAnnotationViewerEvents
    {
        [DispId(1)]
        void Click();
        [DispId(2)]
        void DblClick();
        [DispId(3)]
        void Changed();

    }

    /// <summary>
    /// Shares DispIds 1 to 7 with IAnnotationViewer for the same members. PageCount is 8 and
    /// PageNumber is 9 here, the reverse of IAnnotationViewer, so code that addresses members by
    /// number must use this interface's own values.
    /// </summary>
    [Guid("f735fc85-cc1b-4507-a097-2c38f2f313c2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IInteropUserControl
    {
        [DispId(1)]
        bool Visible { get; set; }
        [DispId(2)]
        bool Enabled { get; set; }
        [DispId(3)]
        int ForegroundColor { get; set; }
        [DispId(4)]
        int BackgroundColor { get; set; }
        [DispId(5)]
        Image BackgroundImage { get; set; }
        [DispId(6)]
        void Refresh();
        [DispId(7)]
        string Image { get; set; }
        [DispId(8)]
        int PageCount { get; }
        [DispId(9)]
        int PageNumber { get; set; }
        [DispId(10)]
        void LoadLayout(string fileName = "");
        [DispId(11)]
        void SaveLayout(string fileName = "");
        [DispId(12)]
        void StartProcessing();
        [DispId(13)]
        void Exit();
        [DispId(14)]
        string PdfPassword { get; set; }
        /// <summary>
        /// By default a string array crosses COM as a SAFEARRAY of BSTR.
        /// </summary>
        [DispId(15)]
        string[] FileList { get; set; }
        [DispId(16)]
        double Zoom { get; set; }
        [DispId(17)]
        int ZoomMode { get; set; }
        [DispId(18)]
        void ZoomTo(int x, int y, int w, int h);
        [DispId(19)]
        int left { get; set; }
        [DispId(20)]
        int top { get; set; }
        [DispId(21)]
        int width { get; set; }
        [DispId(22)]
        int height { get; set; }
        [DispId(23)]
        void BurnAnnotations(bool NewOnly = false);
        [DispId(24)]
        void SetFileTypes(string newTypes);
        [DispId(25)]
        void SetMouseAction(int ActionType);
        [DispId(26)]
        void RefreshPage();
        [DispId(27)]
        int ColorDepth { get; }
        [DispId(28)]
        void ClearDisplay(bool ClearFolder);
        [DispId(29)]
        bool Processing { get; }
        [DispId(30)]
        void CancelProcessing();
        [DispId(31)]
        void DrawZone(string coordinates);
        [DispId(32)]
        int SaveResolution { get; set; }
        [DispId(33)]
        void ScrollThumbs();
        [DispId(34)]
        void ThumbnailMode(bool FileThumbsOnly);
        [DispId(35)]
        string DisplayFolder { get; set; }
        [DispId(36)]
        string GetLayoutString(bool base64 = false);
        [DispId(37)]
        void SetFileParams(bool NumberFirstFile, int PageNumberLength, string FileNameSeparator, string PageSeparator);
        /// <summary>
        /// RedactPatterns is passed by reference, so the callee may replace the array and the
        /// caller sees the replacement after the call.
        /// </summary>
        [DispId(38)]
        void RedactFile(string FileName, ref string[] RedactPatterns);
        /// <summary>
        /// Read-only here, unlike IAnnotationViewer.Modified, which also has a setter. Save in this
        /// interface takes force and burn flags, while the viewer's Save takes none.
        /// </summary>
        [DispId(39)]
        bool Modified { get; }
        [DispId(40)]
        void Save(bool force, bool burn);
        [DispId(41)]
        string TextFileExtension { get; set; }
        [DispId(42)]
        string WebViewerFileTypes { get; set; }
        [DispId(43)]
        bool FineReaderLicensed { get; set; }
    }

    [Guid("52ca01a8-f25c-4cf8-b88b-f0a905ad91ad")]
        [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IInteropUserControlEvents
    {
        [DispId(1)]
        void Click();
        [DispId(2)]
        void DblClick();
        [DispId(3)]
        void StartEvent(string EventText);
        [DispId(4)]
        void FinishEvent(string EventText);
        [DispId(5)]
        void FileListUpdated();
        [DispId(6)]
        void SelectionRectDrawn(int x, int y, int w, int h);
        [DispId(7)]
        void FileChanged(string NewFile);
        [DispId(8)]
        void PageChanged(int NewPage);
        [DispId(9)]
        void OCRClick(string Result);
        [DispId(10)]
        void OCRZoneChanged(int x, int y, int w, int h, int fieldNum);
        [DispId(11)]
        void Changed();

    }


}

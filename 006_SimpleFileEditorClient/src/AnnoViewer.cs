/*
 * Shows one page of an image or PDF file at a time beside a thumbnail strip, as a WinForms user
 * control that COM hosts can embed, and lets the user draw, edit, burn and save annotations on the
 * page. Setting Image opens the file through the process-wide decoder registry and shows frame 0.
 * Later page changes from PageNumber or the thumbnails go through LoadPage, which first stores the
 * edited annotation layer of the page being left. For TIFF files that layer is kept as XMP in an
 * UpdateableTiffFile held in _tiffFile and written on Save; for PDF files Save rebuilds the
 * document with the current page re-exported with its annotations. The _annotationDataChanged flag
 * decides whether a layer is written back: every undo-list change sets it, and each load or layer
 * save clears it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.ComponentModel;
using Atalasoft.Annotate.Pdf;
using System.Collections.Generic;
using Atalasoft.Imaging;
using Atalasoft.Annotate;
using Atalasoft.Imaging.Codec.Tiff;
using Atalasoft.Imaging.Metadata;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging.WinControls;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Pdf;
using Atalasoft.Annotate.Icons;
using Atalasoft.Annotate.Exporters;
using Atalasoft.Annotate.Importers;
using Atalasoft.Annotate.Formatters;
using Atalasoft.Utils.Geometry;
using Atalasoft.PdfDoc;
using Atalasoft.Licensing;
using Simple.FileFunctions;
using Simple.ImageControls;
using Simple.ImageEdit;
using Simple.Export;
using Atalasoft.Imaging.Codec.Office;

namespace Simple.FileEditor.Client
{
    /// <summary>
    /// Registers the control with COM under ClassId. ClassInterfaceType.None means no class
    /// interface is generated, so COM clients reach the members through IAnnotationViewer.
    /// IAnnotationViewerEvents is the source interface through which Click, DblClick and Changed
    /// reach the host.
    /// </summary>
    [Guid(AnnoViewer.ClassId), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces(typeof(IAnnotationViewerEvents))]
    public class AnnoViewer : UserControl, IAnnotationViewer
    {
        #region Com Interop Miscellaneous

        /*
         * The following ID constants are used to consistently identify our object 
         * in the Windows Registry.
         */
        public const string ClassId = "27c58e2b-365f-444a-a13d-1f8839d7647f";
        public const string InterfaceId = "f77fd38d-ecd5-4d65-8484-a5a84294636d";
        public const string EventsId = "2e27ff73-0a73-4eda-8aef-3d5ca6c36b7d";

        /*
         * Functions used to register and unregister our ActiveX control when it
         * is invoked via regasm.exe or caspol.exe
         */
        [ComRegisterFunction, EditorBrowsable(EditorBrowsableState.Never)]
        static void Register(Type t) { ComRegistration.RegisterControl(t); }
        [ComUnregisterFunction, EditorBrowsable(EditorBrowsableState.Never)]
        static void Unregister(Type t) { ComRegistration.UnregisterControl(t); }

        /// <summary>
        /// Events raised to the COM host.
        /// </summary>
        public event ClickEventHandler Click;
        public event DblClickEventHandler DblClick;
        public event ChangedEventHandler Changed;

        /// <summary>
        /// The public Click event declared here hides the inherited one, so the constructor hooks
        /// this handler to base.Click. It forwards the WinForms click to COM subscribers without
        /// arguments, because the delegate types take none.
        /// </summary>
        private void AnnotationViewer_Click(object sender, EventArgs e)
        {
            if (this.Click != null)
            {
                Click();
            }
        }
        /// <summary>
        /// Hooked to DoubleClick in the constructor. It raises DblClick only when something has
        /// subscribed, since invoking a null delegate would throw.
        /// </summary>
        private void AnnotationViewer_DblClick(object sender, EventArgs e)
        {
            if (this.DblClick != null)
            {
                DblClick();
            }
        }
        private void AnnotationViwer_Changed(object sender, EventArgs e)
        {
            if (this.Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// RE-EXPOSE THE PROPERTIES THAT WE WANT, BUT ARE HIDE BY THE "new" KEYWORD, 
        /// SINCE THE INTEROP'D BROWSER APPEARS TO NEED THOSE.
        /// </summary>
        
        /// <summary>
        /// Exposes the visibility of the control for use with Interop
        /// </summary>
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        /// <summary>
        /// Exposes the enabled state of the control for use with Interop
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }

        /// <summary>
        /// This is a redefinition of the ForeColor property of the UserControl.  It is used
        /// in order to allow Interop to use the ForegroundColor without being exposed to the
        /// complexity of the Color object.
        /// </summary>
        public new int ForegroundColor
        {
            // COM hosts pass colors as OLE color integers. The getter converts base.ForeColor to
            // one and the setter converts back, so ForeColor and ForegroundColor describe the same
            // color.
            get { return ActiveXControlHelpers.GetOleColorFromColor(base.ForeColor); }
            set { base.ForeColor = ActiveXControlHelpers.GetColorFromOleColor(value); }
        }

        /// <summary>
        /// This is a redefinition of the BackColor property of the UserControl.  It is used
        /// in order to allow Interop to use the BackgroundColor without being exposed to the
        /// complexity of the Color object.
        /// </summary>
        public new int BackgroundColor
        {
            // Uses the same conversion as ForegroundColor, applied to base.BackColor.
            get { return ActiveXControlHelpers.GetOleColorFromColor(base.BackColor); }
            set { base.BackColor = ActiveXControlHelpers.GetColorFromOleColor(value); }
        }

        /// <summary>
        /// Overrides the BackgroundImage property of the UserControl, since setting a
        /// background image is not supported for an Interop UserControl.
        /// </summary>
        public override System.Drawing.Image BackgroundImage
        {
            get
            {
                // Reports no image whatever was assigned, matching the setter, which never stores
                // one.
                return null;
            }
            set
            {
                // Only a non-null assignment shows the message. Either way base.BackgroundImage is
                // reset to null, so assigning null does nothing visible.
                if (value != null)
                {
                    MessageBox.Show("Setting the background image of an Interop UserControl is not supported, please use a PictureBox instead.", "Information");
                }
                base.BackgroundImage = null;
            }
        }

        /// <summary>
        /// Handles the loss of focus between the IE application and the .NET
        /// application.  Must be included in the control and wired to the LostFocus
        /// event for this to function.  
        /// </summary>
        private void AnnotationViewer_LostFocus(object sender, EventArgs e)
        {
            ActiveXControlHelpers.HandleFocus(this);
        }

        #endregion

        #region Private Data

        /// <summary>
        /// private variable
        /// </summary>
        private Simple.ImageEdit.AdvancedPdfDecoder _pdfd;
        /// <summary>
        /// _pdfd (the Simple.ImageEdit decoder) and _decPDF are the two PDF decoders that
        /// UseAdvancedPDFDecoder swaps in the global registry. Only _pdfd receives the password.
        /// </summary>
        private PdfDecoder _decPDF;
        private TiffDecoder _decTIFF;
        private JpegDecoder _decJPEG;
        private GifDecoder _decGIF;
        private PngDecoder _decPNG;
        private BmpDecoder _decBMP;
        private OfficeDecoder _decOFF;
        /// <summary>
        /// Starts true. OnCreateControl registers _pdfd when it is missing but does not add
        /// _decPDF; only the setter adds _decPDF.
        /// </summary>
        private bool _UseAdvancedPDFDecoder = true;
        /// <summary>
        /// Full path of the open file; empty means no file has been opened. Every page load, print,
        /// drag-drop and save reads the file again by this path.
        /// </summary>
        private string _Image = string.Empty;
        private bool _FileIsPDF = false;
        private bool _FileIsTiff = false;
        /// <summary>
        /// Zero-based index of the frame being shown. PageNumber exposes it one-based, so frame 0
        /// is page 1.
        /// </summary>
        private int _PageNumber = 0;
        /// <summary>
        /// Frame count read when Image opens a file. PageNumber rejects values above it, and
        /// printing treats it as the last page.
        /// </summary>
        private int _PageCount = 1;
        /// <summary>
        /// Kept in PageZoom's own scale, where values above 1 are exponents, rather than in the
        /// viewer's zoom factor.
        /// </summary>
        private double _PageZoom = 1;
        private string _PDFPW = string.Empty;
        private bool _ShowThumbs = true;
        private int _ThumbPanelWidth = 125;
        private int _ThumbnailSize = 100;
        /// <summary>
        /// True while Ctrl alone is held, as seen by the KeyDown handlers. Any KeyUp clears it, and
        /// the mouse-wheel handler zooms only while it is set.
        /// </summary>
        private bool _ctrl = false;
        /// <summary>
        /// Set only for .tif files. It holds the file in a form SaveCurrentLayer can change per
        /// page in memory, until Save writes the file.
        /// </summary>
        private UpdateableTiffFile _tiffFile = null;
        private TemplateManager _templates = null;
        /// <summary>
        /// Per-type prototype annotations. The toolbar creates new annotations from them, and the
        /// context-menu style commands update them, so the next annotation of that type takes the
        /// changed style.
        /// </summary>
        private AnnotationDefaults _defaultAnnotations = new AnnotationDefaults();
        /// <summary>
        /// Every undo-list change sets it; page loads and layer saves clear it. SaveCurrentLayer
        /// writes the layer back only while it is true.
        /// </summary>
        private bool _annotationDataChanged = false;

        /// <summary>
        /// ThumbnailCreated consumes a thumbnail found here once, without loading annotations.
        /// Image clears the collection each time it opens a file.
        /// </summary>
        private TemporaryImageCollection _tempImages = new TemporaryImageCollection();

        /// <summary>
        /// Extracts the single current page of a PDF to a file when a PDF is saved.
        /// </summary>
        private Simple.ImageEdit.FileClient fc;
        private ImageList _annotationImages;
        /// <summary>
        /// Template of the last PDF markup made. The PDF Markup button creates clones of it, so
        /// that button repeats the last markup type.
        /// </summary>
        private PdfMarkupAnnotation _lastPdfAnnotation;

        /// <summary>
        /// Public zone set by the viewer's mouse-down and mouse-up handlers, in the viewer's mouse
        /// coordinates. All four stay zero from a mouse down until the matching mouse up.
        /// </summary>
        public int ZoneX = 0, ZoneY = 0, ZoneW = 0, ZoneH = 0;

        /// <summary>
        /// TIFF tag numbers. The Wang tag is only read; the XMP tag is read per frame and written
        /// by SaveCurrentLayer.
        /// </summary>
        private const int WangAnnotationTag = 32932;
        private const int XmpTag = 700;

        /// <summary>
        /// Win32 window message identifiers checked in WndProc. The two button-down values are
        /// compared against the WParam of WM_PARENTNOTIFY.
        /// </summary>
        private const int WM_DESTROY = 0x0002;
        private const int WM_SETFOCUS = 0x0007;
        private const int WM_PARENTNOTIFY = 0x0210;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;

        #endregion

        #region Construction

        /// <summary>
        /// InitializeComponent must run first, because the handlers and OnCreateControl use the
        /// designer fields. OnCreateControl is called directly so the decoders, file client and
        /// toolbar icons exist before a host sets Image, PDFPassword or UseAdvancedPDFDecoder.
        /// </summary>
        public AnnoViewer()
        {
            AtalaLicense.SetAssemblyLicense("YOUR_ATALASOFT_LICENSE_XML");
            InitializeComponent();
            this.DoubleClick += new EventHandler(AnnotationViewer_DblClick);
            base.Click += new EventHandler(AnnotationViewer_Click);
            this.LostFocus += new EventHandler(AnnotationViewer_LostFocus);
            this.ControlAdded += new ControlEventHandler(AnnotationViewer_ControlAdded);
            OnCreateControl();
        }

        /// <summary>
        /// Checks three messages and then always passes the message on to base.WndProc. Focus
        /// arriving raises Enter; a left or right button press in a child raises Enter when focus
        /// is elsewhere; destruction of the window disposes the control.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SETFOCUS)
            {
                this.OnEnter(EventArgs.Empty);
            }
            else if (m.Msg == WM_PARENTNOTIFY && (m.WParam.ToInt32() == WM_LBUTTONDOWN || m.WParam.ToInt32() == WM_RBUTTONDOWN))
            {
                // Enter is skipped when focus is already inside, so clicking between child
                // controls does not raise it again.
                if (!this.ContainsFocus)
                {
                    this.OnEnter(EventArgs.Empty);
                }
            }
            else if (m.Msg == WM_DESTROY && !this.IsDisposed && !this.Disposing)
            {
                // Disposes when the window is destroyed and disposal has not already begun, so a
                // host closing the window releases the control. The two checks stop a second
                // Dispose during normal disposal.
                base.Dispose();
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Each child added directly to this control gets ValidationHandler through the helper. A
        /// child losing focus can then raise the control's own Leave and validation events.
        /// </summary>
        private void AnnotationViewer_ControlAdded(object sender, ControlEventArgs e)
        {
            ActiveXControlHelpers.WireUpHandlers(e.Control, new EventHandler(ValidationHandler));
        }

        /// <summary>
        /// Acts only when focus has left the whole control. It raises Leave, then Validating if
        /// CausesValidation is set. A cancel puts focus back on the active child and skips
        /// Validated; otherwise Validated follows.
        /// </summary>
        internal void ValidationHandler(object sender, EventArgs e)
        {
            if (this.ContainsFocus)
            {
                return;
            }

            this.OnLeave(e);
            if (this.CausesValidation)
            {
                CancelEventArgs validationArgs = new CancelEventArgs();
                this.OnValidating(validationArgs);
                if (validationArgs.Cancel && this.ActiveControl != null)
                {
                    this.ActiveControl.Focus();
                    return;
                }
                this.OnValidated(e);
            }
        }

        /// <summary>
        /// Configures the viewer and finds or registers the TIFF, Office and custom PDF decoders in
        /// the process-wide registry. It also hides the top tool strip panel, creates the template
        /// manager and icon list, and hooks the undo list so that edits mark the annotation data as
        /// changed.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            fc = new Simple.ImageEdit.FileClient();
            _decPDF = new PdfDecoder();
            ataAnno.AutoDispose = false;
            ataAnno.MouseWheelScrolling = true;
            ataAnno.AntialiasDisplay = AntialiasDisplayMode.Full;
            ataAnno.AutoZoom = AutoZoomMode.BestFit;

            try
            {
                // Each lookup reuses a decoder already registered under that exact type. If the
                // lookup throws, a new decoder is created and added, so the field always ends up
                // holding an instance.
                _decTIFF = (TiffDecoder)RegisteredDecoders.GetDecoderFromType(typeof(TiffDecoder));
            }
            catch
            {
                _decTIFF = new TiffDecoder();
                RegisteredDecoders.Decoders.Add(_decTIFF);
            }

            try
            {
                _decOFF = (OfficeDecoder)RegisteredDecoders.GetDecoderFromType(typeof(OfficeDecoder));
            }
            catch
            {
                _decOFF = new OfficeDecoder();
                RegisteredDecoders.Decoders.Add(_decOFF);
            }

            try
            {
                _pdfd = (Simple.ImageEdit.AdvancedPdfDecoder)RegisteredDecoders.GetDecoderFromType(typeof(Simple.ImageEdit.AdvancedPdfDecoder));
            }
            catch
            {
                _pdfd = new Simple.ImageEdit.AdvancedPdfDecoder();
                RegisteredDecoders.Decoders.Add(_pdfd);
            }

            // toolStripAnnotations sits in the top panel, so the annotation toolbar is hidden when
            // the control is created.
            toolStripContainer1.TopToolStripPanelVisible = false;
            // Records the factor that BestFit chose, as the viewer's raw zoom.
            _PageZoom = ataAnno.Zoom;
            // Replaces the designer's Multiple so that one thumbnail is selected at a time. The
            // page-change and drag handlers read the first selected index.
            ataThumbPage.SelectionMode = ThumbnailSelectionMode.Single;
            ShowThumbs = true;
            _templates = new TemplateManager();
            ataAnno.DataImporters.Add(new PdfAnnotationDataImporter());
            LoadAnnotationToolbarImages();
            ataAnno.Annotations.ClipToDocument = true;
            // This subscription is the only place that sets _annotationDataChanged.
            ataAnno.Annotations.UndoManager.UndoListChanged += new EventHandler(UndoManager_UndoListChanged);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// To ensure that the PDF password is applied, set the password before the image
        /// </summary>
        public bool UseAdvancedPDFDecoder
        {
            get { return _UseAdvancedPDFDecoder; }
            set
            {
                // The two PDF decoders are swapped in the global registry, so the choice affects
                // every decoder lookup in the process. The chosen one is registered once, however
                // often it is chosen.
                if (value)
                {
                    RegisteredDecoders.Decoders.Remove(_decPDF);
                    RegisteredDecoders.Decoders.Remove(_pdfd);
                    RegisteredDecoders.Decoders.Add(_pdfd);
                }
                else
                {
                    RegisteredDecoders.Decoders.Remove(_pdfd);
                    RegisteredDecoders.Decoders.Remove(_decPDF);
                    RegisteredDecoders.Decoders.Add(_decPDF);
                }
                _UseAdvancedPDFDecoder = value;
            }
        }

        public string Image
        {
            get { return _Image; }
            set
            {
                // The path is stored and both type flags are reset first. An empty path or a
                // failed open therefore leaves the flags false, which disables the PDF tools and
                // skips TIFF saving.
                _Image = value;
                _FileIsTiff = false;
                _FileIsPDF = false;

                // An empty path leaves the viewer as it is; only the flags and _PageNumber are
                // reset.
                if (_Image.Length > 0)
                {
                    if (CloseCurrentFile())
                    {
                        // A FileStream error here, such as a missing file, is outside the try and
                        // reaches the caller. Failures once the stream is open are swallowed by
                        // the empty catch.
                        using (FileStream fs = new FileStream(_Image, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                // The frame count is read first. Reading it moves the stream, so
                                // the stream is rewound before Open.
                                _PageCount = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                                _tempImages.Clear();

                                ataAnno.Annotations.Layers.Clear();

                                // The password is set before the open so the custom decoder has it
                                // while reading the document. An empty password leaves whatever
                                // _pdfd already holds.
                                if (_PDFPW.Length > 0)
                                {
                                    _pdfd.Password = _PDFPW;
                                }

                                fs.Seek(0, SeekOrigin.Begin);
                                // Opens frame 0 from the stream, and the stream is closed right
                                // after. Later page loads reopen the file by path.
                                ataAnno.Open(fs, 0, true);
                                fs.Close();

                                LoadThumbs();
                                // Opening the file is not an undoable step, so the undo list is
                                // cleared and the changed flag reset after the load.
                                ataAnno.Annotations.UndoManager.Clear();
                                _annotationDataChanged = false;

                                // FileTypes.IsInType judges the type from the path. Only TIFF
                                // files get an UpdateableTiffFile; any other file leaves _tiffFile
                                // null.
                                if (FileTypes.IsInType(_Image, "tif"))
                                {
                                    _tiffFile = new UpdateableTiffFile(_Image);
                                    _FileIsTiff = true;
                                }
                                else
                                {
                                    _tiffFile = null;
                                    if (FileTypes.IsInType(_Image, "pdf"))
                                    {
                                        _FileIsPDF = true;
                                    }
                                }

                                // LoadPage(1) runs only while the thumbnail view is visible; it
                                // loads annotations and syncs the thumbnail selection.
                                if (ataThumbPage.Visible)
                                {
                                    LoadPage(1);
                                }
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        ataThumbPage.Items.Clear();
                        ataAnno.Image = null;
                    }
                }

                // Every assignment ends on frame 0.
                _PageNumber = 0;
            }
        }

        public int PageNumber
        {
            // One-based view of _PageNumber, e.g. frame 2 reads as page 3.
            get { return _PageNumber + 1; }
            set
            {
                try
                {
                    // Ignores the page already shown and values outside 1..PageCount; with 4
                    // pages, 0 and 5 both do nothing. Errors while loading are swallowed.
                    if (value != _PageNumber + 1)
                    {
                        if (value > 0 && value <= _PageCount)
                        {
                            LoadPage(value);
                        }
                    }
                }
                catch { }
            }
        }

        private void LoadPage(int value)
        {
            // Must run before _PageNumber changes. SaveCurrentLayer writes the layer into the tag
            // of _PageNumber's frame, so saving afterwards would store the old page's annotations
            // under the new page.
            SaveCurrentLayer();
            _PageNumber = value - 1;
            // Reopens the file by path at the zero-based frame.
            ataAnno.Open(_Image, _PageNumber, false);
            // Annotations come from the thumbnail for that frame, when one exists. Without
            // thumbnails, nothing is loaded from the file.
            if (ataThumbPage.Items.Count > _PageNumber) LoadFileAnnotations(ataThumbPage.Items[_PageNumber]);
            // Selects the matching thumbnail, and scrolls it into view, only when it is not
            // already selected.
            if (ataThumbPage.Items.Count > _PageNumber && !ataThumbPage.Items[_PageNumber].Selected)
            {
                ataThumbPage.SelectedItems.Clear();
                ataThumbPage.Items[_PageNumber].Selected = true;
                if (!ataThumbPage.IsVisible(ataThumbPage.Items[_PageNumber]))
                {
                    ataThumbPage.ScrollTo(ataThumbPage.Items[_PageNumber]);
                }
            }
            // Both undo lists are cleared so the load itself cannot be undone. The flag is reset
            // after all of this, so only later edits count as changes.
            ataAnno.Undos.Clear();
            ataAnno.Annotations.UndoManager.Clear();
            _annotationDataChanged = false;
            EnableDisableMenuAndToolbarItems();
        }

        public int PageCount
        {
            get { return _PageCount; }
        }

        /// <summary>
        /// This property is a lot more sane than the zoom property in the viewer,
        /// as values up to 1 are used as is, and values above 1 are applied as a
        /// power of ten.
        /// </summary>
        public double PageZoom
        {
            // Returns the stored value unconverted, in the same scale the setter takes.
            get { return _PageZoom; }
            set
            {
                try
                {
                    // Any assignment turns auto zoom off, including one that the range check then
                    // rejects.
                    ataAnno.AutoZoom = AutoZoomMode.None;
                    // Accepts only a changed value strictly between 0.001 and 100. Values up to 1
                    // go straight to the viewer as its factor.
                    if (_PageZoom != value && value > 0.001 && value < 100)
                    {
                        _PageZoom = value;
                        if (value > 1)
                        {
                            // Values above 1 are exponents: 2 gives 10 to the power 1, a factor of
                            // 10, and 1.5 gives about 3.16.
                            ataAnno.Zoom = Math.Pow(10, value - 1);
                        }
                        else
                        {
                            ataAnno.Zoom = value;
                        }
                    }
                }
                catch { }
            }
        }

        public string PDFPassword
        {
            get { return _PDFPW; }
            set
            {
                // Only a changed password is passed on, and only to the custom decoder _pdfd.
                if (value != _PDFPW)
                {
                    _PDFPW = value;
                    _pdfd.Password = _PDFPW;
                }
            }
        }

        public bool ShowThumbs
        {
            get { return _ShowThumbs; }
            set
            {
                if (value != _ShowThumbs)
                {
                    _ShowThumbs = value;
                    // Hiding collapses the thumbnail panel. Showing it again reloads thumbnails
                    // only when the view is empty.
                    splitMain.Panel1Collapsed = !_ShowThumbs;
                    if (_ShowThumbs && ataThumbPage.Items.Count == 0)
                    {
                        LoadThumbs();
                    }
                }
            }
        }

        private void LoadThumbs()
        {
            // Always clears the view. With thumbnails turned off it stays empty, which also keeps
            // LoadPage from reading annotations out of the file.
            this.ataThumbPage.Items.Clear();

            if (_ShowThumbs)
            {
                // Adds one item built from the file path.
                this.ataThumbPage.Items.Add(_Image, -1, "", "");
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void ZoomFit()
        {
            // Auto zoom chooses the factor, which is stored raw in _PageZoom; ZoomWidth does the
            // same for the width fit.
            ataAnno.AutoZoom = AutoZoomMode.BestFit;
            _PageZoom = ataAnno.Zoom;
        }

        public void ZoomWidth()
        {
            ataAnno.AutoZoom = AutoZoomMode.FitToWidth;
            _PageZoom = ataAnno.Zoom;
        }

        public void RefreshPage(bool RefreshThumbnails)
        {
            if (Image.Length > 0)
            {
                LoadPage(_PageNumber + 1);
            }
            if (RefreshThumbnails)
            {
                // With RefreshThumbnails set, the current page's thumbnail takes the viewer's
                // image, so it shows the page as it stands in the viewer.
                if (ataThumbPage != null && ataThumbPage.Items.Count > _PageNumber)
                {
                    this.ataThumbPage.Items[_PageNumber].Image = ataAnno.Image;
                }
            }
            else
            {
                LoadPage(_PageNumber + 1);
            }
        }

        /// <summary>
        /// Refresh the page without forcing a reload of the thumbnails
        /// </summary>
        public void RefreshPage()
        {
            RefreshPage(false);
        }

        /// <summary>
        /// The annotation create, move, resize and rotate handlers set it; SaveImageFile clears it.
        /// </summary>
        public bool Modified { get; set; }

        public void Save()
        {
            SaveImageFile();
        }

        public int ThumbPanelWidth
        {
            get { return _ThumbPanelWidth; }
            set
            {
                if (value != _ThumbPanelWidth)
                {
                    _ThumbPanelWidth = value;
                    // Moves the splitter to the new width. splitMain_SplitterMoved keeps the field
                    // in step when the user drags the splitter instead.
                    splitMain.SplitterDistance = _ThumbPanelWidth;
                }
            }
        }

        private void splitMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            _ThumbPanelWidth = splitMain.SplitterDistance;
        }

        public int ThumbnailSize
        {
            get { return _ThumbnailSize; }
            set
            {
                if (value != _ThumbnailSize)
                {
                    _ThumbnailSize = value;
                    // Thumbnails are square, so 200 gives 200 by 200.
                    ataThumbPage.ThumbnailSize = new Size(_ThumbnailSize, _ThumbnailSize);
                }
            }
        }
        public int left
        {
            get { return this.Location.X; }
            // The setter takes twips and converts them to pixels, keeping the current top; the
            // getter returns Location.X in pixels. top, width and height follow the same pattern.
            set { this.Location = new Point((int)Simple.ImageControls.Screen.TwipsToPixelsX(value), this.top); }
        }
        public int top
        {
            get { return this.Location.Y; }
            set { this.Location = new Point(this.left, (int)Simple.ImageControls.Screen.TwipsToPixelsY(value)); }
        }
        public int width
        {
            get { return this.Size.Width; }
            set { this.Size = new Size((int)Simple.ImageControls.Screen.TwipsToPixelsX(value), this.height); }
        }
        public int height
        {
            get { return this.Size.Height; }
            set { this.Size = new Size(this.width, (int)Simple.ImageControls.Screen.TwipsToPixelsY(value)); }
        }

        public int ColorDepth
        {
            get
            {
                try
                {
                    // Returns 0 when no image is shown, because reading through a null image
                    // throws and the catch turns that into 0.
                    return this.ataAnno.Image.ColorDepth;
                }
                catch { return 0; }
            }
        }

        /// <summary>
        /// Print, and those shown the print dialog, if showDialog is true
        /// </summary>
        /// <param name="showDialog">Show the dialog or not</param>
        public void PrintFile(bool showDialog = false)
        {
            // Builds a print document from the viewer image, then gives it every frame of the file
            // through an ImageCollection. Failures anywhere are swallowed, so a failed print gives
            // no message.
            try
            {
                Atalasoft.Imaging.WinControls.ImagePrintDocument pd = new Atalasoft.Imaging.WinControls.ImagePrintDocument(this.ataAnno.Image);
                PrintDialog dlg = new System.Windows.Forms.PrintDialog();
                dlg.AllowSomePages = true;
                dlg.AllowSelection = false;
                dlg.AllowCurrentPage = true;
                dlg.Document = pd;
                dlg.PrinterSettings.MinimumPage = 1;
                // The dialog offers pages 1 to PageCount and starts with all of them chosen.
                dlg.PrinterSettings.MaximumPage = this.PageCount;
                dlg.PrinterSettings.FromPage = 1;
                dlg.PrinterSettings.ToPage = this.PageCount;

                ImageCollection ic = new ImageCollection(this.Image);
                pd.SetImagesFromImageCollection(ic);
                pd.ScaleMode = Atalasoft.Imaging.WinControls.PrintScaleMode.ShrinkToFit;

                // Without the dialog, printing uses the image collection as given. The GetImage
                // handler is attached only on the dialog path.
                if (!showDialog)
                {
                    pd.Print();
                }
                else
                {
                    pd.GetImage += new Atalasoft.Imaging.WinControls.PrintImageEventHandler(imagePrintDocument1_GetImage);
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        pd.Print();
                    }
                }
            }
            catch
            { }
        }

        #endregion Public Methods

        /// <summary>
        /// Supplies the image for each page being printed.
        /// </summary>
        private void imagePrintDocument1_GetImage(object sender, Atalasoft.Imaging.WinControls.PrintImageEventArgs e)
        {
            // ImageIndex and _PageNumber are both zero-based. The shown page is printed from the
            // viewer, including changes such as burnt annotations not yet written; other pages are
            // read fresh from the file.
            if (this._PageNumber != e.ImageIndex)
            {
                using (FileStream f = new FileStream(this.Image, FileMode.Open, FileAccess.Read))
                {
                    AtalaImage img = new AtalaImage(f, e.ImageIndex);
                    f.Close();
                    e.Image = img;
                }
            }
            else
            {
                e.Image = ataAnno.Image;
            }

            // Stops after the last frame: with 3 pages, index 2 ends the job, while 0 and 1
            // continue.
            if (e.ImageIndex == this.PageCount - 1)
            {
                e.HasMorePages = false;
            }
            else
            {
                e.HasMorePages = true;
            }
        }

        #region Code to add Ctrl+Mouse Wheel zoom functionality.

        /// <summary>
        /// This event handler enables Ctrl-MouseWheel for zooming in/out.
        /// </summary>
        private void ataAnno_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                // Reacts only while Ctrl alone is held. The viewer zoom is first turned back into
                // PageZoom's scale, e.g. a factor of 10 becomes 2, and then stepped by 0.02; 2.02
                // is a factor of about 10.5.
                if (_ctrl)
                {
                    ataAnno.AutoZoom = AutoZoomMode.None;
                    // The shown zoom is turned back into PageZoom's scale, where values above 1
                    // are powers of ten.
                    PageZoom = ataAnno.Zoom > 1 ? Math.Log10(ataAnno.Zoom) + 1 : ataAnno.Zoom;

                    // Turning the wheel towards the user (negative delta) zooms out while above
                    // 0.02; every other case zooms in.
                    if (e.Delta < 0 && PageZoom > 0.02)
                    {
                        PageZoom -= 0.02;
                    }
                    else
                    {
                        PageZoom += 0.02;
                    }
                }
            }
            catch { }
        }
        private void SimpleViewer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl with Shift or Alt does not arm wheel
            // zoom.
            if (e.Modifiers == Keys.Control)
            {
                _ctrl = true;
            }
        }
        private void SimpleViewer_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Releasing any key clears the flag, not only releasing Ctrl.
            _ctrl = false;
        }
        private void SimpleViewer_MouseLeave(object sender, EventArgs e)
        {
        }
        private void ataAnno_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control)
            {
                _ctrl = true;
            }
        }
        private void ataAnno_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            _ctrl = false;
        }

        #endregion

        private void ataThumbPage_Click(object sender, EventArgs e)
        {
            try
            {
                if (ataThumbPage.FocusedItem != null)
                {
                    // Only a thumbnail for another frame changes the page. FrameIndex is
                    // zero-based, hence the +1.
                    if (ataThumbPage.FocusedItem.FrameIndex != this._PageNumber)
                    {
                        PageNumber = ataThumbPage.FocusedItem.FrameIndex + 1;
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Loads the annotation icons from the annotation library and inserts them in the AnnoToolbar.
        /// 
        /// This is done to make the control itself self-contained 
        /// (i.e. the resource file does not need to exist in the top level parent process).
        /// </summary>
        private void LoadAnnotationToolbarImages()
        {
            // Builds a list of 16-pixel, 32-bit icons from the annotation library, so the toolbar
            // images do not depend on this project's resources.
            _annotationImages = new ImageList();
            _annotationImages.ImageSize = new Size(16, 16);
            _annotationImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;

            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.CalloutAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.EllipseAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.FreehandAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.FreehandHighlighterAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.RectangleHighlighterAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.ImageAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.LineAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.LinesAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.NoteAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.PolygonAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.RectangleAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.RedactionAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.ReferencedImageAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.RubberStampAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.TextAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.PdfMarkupAnnotation, AnnotateIconSize.Small));
            _annotationImages.Images.Add(IconResource.ExtractAnnotationIcon(AnnotateIcon.PdfLineAnnotation, AnnotateIconSize.Small));

            // The ImageIndex values are positions in the list above, so the two orders must match;
            // e.g. index 5 is the ImageAnnotation icon, used by the Embedded Image button.
            toolStripAnnotations.ImageList = _annotationImages;
            toolStripCallout.ImageIndex = 0;
            toolStripEllipse.ImageIndex = 1;
            toolStripFreehand.ImageIndex = 2;
            toolStripFreehandHighlighter.ImageIndex = 3;
            toolStripHighlighter.ImageIndex = 4;
            toolStripImage.ImageIndex = 5;
            toolStripLine.ImageIndex = 6;
            toolStripLines.ImageIndex = 7;
            toolStripNote.ImageIndex = 8;
            toolStripPolygon.ImageIndex = 9;
            toolStripRectangle.ImageIndex = 10;
            toolStripRedaction.ImageIndex = 11;
            toolStripReferencedImage.ImageIndex = 12;
            toolStripRubberStamp.ImageIndex = 13;
            toolStripText.ImageIndex = 14;
            toolStripPdfMarkup.ImageIndex = 15;
            toolStripPdfLine.ImageIndex = 16;
        }

        private void SaveImageFile()
        {
            // TIFF: the current layer is pushed into the in-memory file first, then the whole file
            // is written over the original path. With no updatable file nothing is saved, and
            // Modified keeps its value.
            if (this._FileIsTiff)
            {
                if (_tiffFile == null)
                {
                    return;
                }

                SaveCurrentLayer();
                _tiffFile.Save(this._Image);
            }
            else if (this._FileIsPDF)
            {
                // PDF: only the current page is rewritten. It is copied to a temporary file, the
                // current layer is exported onto it, and a new document is assembled from the
                // original pages with that one page swapped in.
                string outPDF = Files.TempFileExt("pdf", "Sample Vendor");
                string tmpPDF = Files.TempFileExt("pdf", "Sample Vendor");

                fc.SavePDFPage(this._Image, tmpPDF, this.PageNumber);
                SavePdfAnnotations(tmpPDF, 0, ataAnno);

                PdfDocument pdf1 = null;
                PdfDocument pdfOut = new PdfDocument();

                pdf1 = new PdfDocument(this._Image);

                PdfDocument pdfUpdate = new PdfDocument(tmpPDF);
                // Copies every page in order, replacing the one at PageNumber - 1. With 3 pages
                // and page 2 shown, index 1 comes from the updated file, and indices 0 and 2 come
                // from the original.
                for (int i = 0; i < pdf1.Pages.Count; i++)
                {
                    if (i == this.PageNumber - 1)
                    {
                        pdfOut.Pages.Add(pdfUpdate.Pages[0]);
                    }
                    else
                    {
                        pdfOut.Pages.Add(pdf1.Pages[i]);
                    }
                }

                // pdfOut is saved before the source documents are closed, because its pages come
                // from them. pdf1 was opened from _Image, so it is closed before Files.Move
                // replaces that file.
                pdfOut.Save(outPDF);
                pdfOut.Close();
                pdfUpdate.Close();

                System.IO.File.Delete(tmpPDF);

                pdf1.Close();
                Files.Move(outPDF, this._Image, true, false, false);

                // Reloads the page from the replaced file.
                this.RefreshPage();
            }
            // Reached after either branch and for all other file types, so for a file that is
            // neither TIFF nor PDF, Save only clears Modified.
            this.Modified = false;
        }

        private bool CloseCurrentFile()
        {
            // Clears both undo lists and disposes the open TIFF file. It returns true in every
            // case, so Image always goes on to open the new file.
            ataAnno.Undos.Clear();
            ataAnno.Annotations.UndoManager.Clear();

            if (_tiffFile != null)
            {
                _tiffFile.Dispose();
            }

            return true;
        }


        /// <summary>
        /// Burns annotations into the image.
        /// </summary>
        public void BurnAnnotations()
        {
            // Burn merges the annotations into the image in the viewer. Save then stores the
            // emptied annotation layer; a TIFF page's burnt image is written into the file when
            // another thumbnail is selected.
            ataAnno.Burn();
            imageChanged = _FileIsTiff;
            this.Save();
        }

        private void LoadFileAnnotations(Thumbnail thumbnail)
        {
            // Nothing is loaded without a thumbnail that has a path, or without a current layer.
            if (thumbnail == null || string.IsNullOrEmpty(thumbnail.FilePath) || ataAnno.Annotations.CurrentLayer == null)
            {
                return;
            }

            try
            {
                // A layer that already holds annotations is kept as it is, so file annotations are
                // not loaded into it a second time. If the count fails, the error is ignored and
                // loading continues.
                if (ataAnno.Annotations.CountAnnotations(ataAnno.Annotations.CurrentLayer) > 0)
                {
                    return;
                }
            }
            catch { }

            if (!ShowThumbs)
            {
                return;
            }

            bool loaded = false;
            var currentLayer = ataAnno.Annotations.CurrentLayer;

            // Only TIFF files are read here, for the thumbnail's frame. For other files the method
            // still attaches context menus and resets the undo state.
            if (this._FileIsTiff)
            {
                try
                {
                    using (FileStream fs = new FileStream(thumbnail.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        fs.Seek(0, SeekOrigin.Begin);
                        // Saving writes the whole layer, Wang annotations included, as XMP and
                        // keeps the Wang tag, so Wang data is loaded only from a page without XMP
                        // data. Either one marks the page as loaded.
                        TiffTag annoTag = Atalasoft.Imaging.Codec.TiffDecoder.GetTiffTag(WangAnnotationTag, fs, thumbnail.FrameIndex);

                        // The tag read moves the stream, so the stream is rewound before the XMP
                        // parse.
                        fs.Seek(0, SeekOrigin.Begin);
                        XmpParser parser = new XmpParser();
                        byte[] xmpBytesForPage = parser.BytesFromImage(fs, thumbnail.FrameIndex);
                        if (annoTag != null && xmpBytesForPage == null)
                        {
                            ataAnno.Annotations.Load((byte[])annoTag.Data, currentLayer, AnnotationDataFormat.Wang);
                            loaded = true;
                        }

                        if (xmpBytesForPage != null)
                        {
                            ataAnno.Annotations.Load(xmpBytesForPage, currentLayer, AnnotationDataFormat.Xmp);
                            loaded = true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show("There was an error while trying to load annotations from the " + _PageNumber.ToString() + " index page.\r\n\r\nAdditional Information:\r\n" + exception.Message, "Load Annotations Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Attaches context menus to every annotation, including those in nested layers,
            // whether or not anything was loaded.
            SetContextMenu(currentLayer);

            if (loaded)
            {
                ProcessThumbnail(thumbnail.FrameIndex);
            }

            // Loading is not an undoable edit, so the undo list is cleared and the changed flag
            // reset at the end.
            ataAnno.Annotations.UndoManager.Clear();
            EnableDisableMenuAndToolbarItems();

            _annotationDataChanged = false;
        }

        private void SaveCurrentLayer()
        {
            if (_annotationDataChanged && this._FileIsTiff)
            {
                // Runs only for TIFF files with unsaved layer changes. Layer 0 is serialised as
                // XMP and replaces that tag for the current frame in the in-memory file; nothing
                // reaches disk until _tiffFile.Save.
                byte[] bytes = ataAnno.Annotations.Save(ataAnno.Annotations.Layers[0], new XmpFormatter());
                _tiffFile.ReplaceTiffTag(_PageNumber, new TiffTag((TiffTagID)XmpTag, bytes, TiffTagDataType.Byte));
                _annotationDataChanged = false;
            }
        }

        private void UndoManager_UndoListChanged(object sender, EventArgs e)
        {
            // Any change to the undo list, whether from an edit, an undo or a redo, marks the
            // layer as needing a save.
            _annotationDataChanged = true;
        }

        private void SetContextMenu(LayerAnnotation layer)
        {
            if (layer == null)
            {
                return;
            }

            // Walks nested layers recursively; only leaf annotations get the menu.
            foreach (AnnotationUI annotation in layer.Items)
            {
                LayerAnnotation sub = annotation as LayerAnnotation;
                if (sub != null)
                {
                    SetContextMenu(sub);
                }
                else
                {
                    annotation.ContextMenuStrip = contextMenuStrip1;
                }
            }
        }

        private void ProcessThumbnail(int index)
        {
        }

        private void EnableDisableMenuAndToolbarItems()
        {
            // Recomputes every toolbar state. Drawing, pointer and selection need an open image;
            // cut, copy and remove need an active annotation; paste needs clipboard data; undo and
            // redo need entries.
            bool fileOpen = this.ataAnno.Images.Count > 0;

            this.toolStripAnnotations.Enabled = fileOpen;
            this.toolStripPointer.Enabled = fileOpen;
            this.toolStripSelection.Enabled = fileOpen;

            bool anAnnoSelected = ataAnno.Annotations.ActiveAnnotation != null;

            this.toolStripCut.Enabled = anAnnoSelected;
            this.toolStripCopy.Enabled = anAnnoSelected;
            this.toolStripRemove.Enabled = anAnnoSelected;

            bool canPaste = ataAnno.Annotations.CanPaste();
            this.toolStripPaste.Enabled = canPaste;

            bool canUndo = ataAnno.Annotations.UndoManager.UndoCount > 0;
            bool canRedo = ataAnno.Annotations.UndoManager.RedoCount > 0;

            this.toolStripUndo.Enabled = canUndo;
            this.toolStripRedo.Enabled = canRedo;

            // The PDF line and markup buttons are enabled only while a PDF is open.
            if (this._FileIsPDF)
            {
                this.toolStripPdfLine.Enabled = fileOpen;
                this.toolStripPdfMarkup.Enabled = fileOpen;
            }
            else
            {
                this.toolStripPdfLine.Enabled = false;
                this.toolStripPdfMarkup.Enabled = false;
            }
        }

        private void PerformUndo()
        {
            // Each edit command refreshes the buttons afterwards, because it can change the undo
            // counts, the active annotation or the clipboard; Redo, Cut, Copy and Paste below
            // follow the same pattern.
            ataAnno.Annotations.UndoManager.Undo();

            EnableDisableMenuAndToolbarItems();
            ProcessThumbnail(_PageNumber);
        }

        private void PerformRedo()
        {
            ataAnno.Annotations.UndoManager.Redo();

            EnableDisableMenuAndToolbarItems();
            ProcessThumbnail(_PageNumber);

        }

        private void PerformCut()
        {
            ataAnno.Annotations.Cut();
            EnableDisableMenuAndToolbarItems();
            ProcessThumbnail(_PageNumber);
        }

        private void PerformCopy()
        {
            ataAnno.Annotations.Copy();
            EnableDisableMenuAndToolbarItems();
            ProcessThumbnail(_PageNumber);
        }

        private void PerformPaste()
        {
            ataAnno.Annotations.Paste();
            EnableDisableMenuAndToolbarItems();
            ProcessThumbnail(_PageNumber);
        }

        private AnnotationBrush GetAnnotationBrush(AnnotationUI annotation, string propertyName)
        {
            // Looks the property up by name through reflection, so it works for any annotation
            // type that has one. A missing property, or a value of another type, gives null;
            // GetAnnotationPen works the same way.
            System.Reflection.PropertyInfo p = annotation.GetType().GetProperty(propertyName);
            if (p == null)
            {
                return null;
            }

            return p.GetValue(annotation, null) as AnnotationBrush;
        }

        private AnnotationPen GetAnnotationPen(AnnotationUI annotation, string propertyName)
        {
            System.Reflection.PropertyInfo p = annotation.GetType().GetProperty(propertyName);
            if (p == null)
            {
                return null;
            }

            return p.GetValue(annotation, null) as AnnotationPen;
        }

        /// <summary>
        /// Color.Empty means the dialog was cancelled; callers use it to leave the color unchanged.
        /// </summary>
        private Color GetColor(Color current)
        {
            using (ColorDialog dlg = new System.Windows.Forms.ColorDialog())
            {
                dlg.Color = current;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    return dlg.Color;
                }

                return Color.Empty;
            }
        }

        private void UpdateAnnotationDefault(AnnotationUI annotation)
        {
            // Annotations without a data name are skipped. The name must match an AnnotationType
            // member exactly, e.g. Rectangle maps to AnnotationType.Rectangle; any other name is
            // ignored.
            if (string.IsNullOrEmpty(annotation.Data.Name))
            {
                return;
            }

            Type t = typeof(AnnotationType);
            if (Enum.IsDefined(t, annotation.Data.Name))
            {
                AnnotationType atype = (AnnotationType)Enum.Parse(t, annotation.Data.Name);
                _defaultAnnotations.UpdateAnnotation(atype, annotation);
            }
        }

        private void SwitchAnnotationAuthorMode(bool authoring)
        {
            // Author mode draws and edits annotations with no mouse tool. The other mode turns
            // interaction off and gives the viewer the rubber-band selection tool.
            if (authoring)
            {
                ataAnno.MouseTool = MouseToolType.None;
                ataAnno.InteractMode = AnnotateInteractMode.Author;
            }
            else
            {
                ataAnno.InteractMode = AnnotateInteractMode.None;

                // Whether a Selection exists is read before MouseTool is set, so its Changed
                // handler and ClickLock are set up only on the first switch.
                bool needInit = ataAnno.Selection == null;
                ataAnno.MouseTool = MouseToolType.Selection;

                if (needInit)
                {
                    ataAnno.Selection.Changed += new RubberbandEventHandler(ataAnno_SelectionRectangleChanged);
                    ataAnno.Selection.ClickLock = false;
                }
                // Clears any earlier rubber band.
                ataAnno.Selection.SetDisplayBounds(RectangleF.Empty);
            }

            // Keeps the rubber band visible only in selection mode and checks the matching button.
            // The annotation toolbar is enabled only while authoring.
            ataAnno.Selection.Visible = !authoring;
            toolStripSelection.Checked = !authoring;
            toolStripPointer.Checked = authoring;
            this.toolStripAnnotations.Enabled = authoring;
        }

        private string GetFilename()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // Offers only these raster and metafile extensions. It returns null on cancel, and
                // the toolbar cases then stop.
                dlg.Filter = "Images|*.jpg;*.png;*.tif;*.tiff;*.bmp;*.emf;*.wmf;*.gif";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    return dlg.FileName;
                }

                return null;
            }
        }


        private void toolStripAnnotations_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // clear any selected annotations, but do not clear if paste/copy/cut
            // otherwise paste my not work.
            if (e.ClickedItem.Text != "Cut" && e.ClickedItem.Text != "Copy" &&
                e.ClickedItem.Text != "Paste" && e.ClickedItem.Text != "Remove")
            {
                ataAnno.Annotations.ClearSelection();
            }

            // Buttons are matched by their Text, so changing a button's Text in the designer
            // disconnects it from its case. Items with no case here, such as PDF Line, act only
            // through their own Click handlers.
            switch (e.ClickedItem.Text)
            {
                case "Rectangle":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Rectangle));
                        break;
                    }
                case "Ellipse":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Ellipse));
                        break;
                    }
                case "Single Line":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Line));
                        break;
                    }
                case "Connected Lines":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Lines));
                        break;
                    }
                case "Freehand":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Freehand));
                        break;
                    }
                case "Polygon":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Polygon));
                        break;
                    }
                case "Highlighter":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.RectangleHighlighter));
                        break;
                    }
                case "Freehand Highlighter":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.FreehandHighlighter));
                        break;
                    }
                // Asks for a file and embeds its image in a copy of the default annotation;
                // cancelling creates nothing.
                case "Embedded Image":
                    {
                        string filename = GetFilename();
                        if (filename == null)
                        {
                            break;
                        }

                        EmbeddedImageAnnotation ann = _defaultAnnotations.GetAnnotation(AnnotationType.EmbeddedImage) as EmbeddedImageAnnotation;
                        ann.Image = new AnnotationImage(filename);
                        ataAnno.Annotations.CreateAnnotation(ann);
                        break;
                    }
                // Stores only the chosen path in the annotation, whereas Embedded Image loads the
                // file into an AnnotationImage.
                case "Referenced Image":
                    {
                        string filename = GetFilename();
                        if (filename == null)
                        {
                            break;
                        }

                        ReferencedImageAnnotation ann = _defaultAnnotations.GetAnnotation(AnnotationType.ReferencedImage) as ReferencedImageAnnotation;
                        ann.FileName = filename;
                        ataAnno.Annotations.CreateAnnotation(ann);
                        break;
                    }
                case "Text":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Text));
                        break;
                    }
                case "Callout":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Callout));
                        break;
                    }
                case "Sticky Note":
                    {
                        // Sticky notes and rubber stamps are created in Edit mode; the other types
                        // use the default mode.
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.StickyNote), CreateAnnotationMode.Edit);
                        break;
                    }
                case "Rubber Stamp":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.RubberStamp), CreateAnnotationMode.Edit);
                        break;
                    }
                case "Redaction":
                    {
                        ataAnno.Annotations.CreateAnnotation(_defaultAnnotations.GetAnnotation(AnnotationType.Redaction));
                        break;
                    }
                case "Save":
                    {
                        SaveImageFile();
                        break;
                    }
                case "Undo":
                    {
                        PerformUndo();
                        break;
                    }
                case "Redo":
                    {
                        PerformRedo();
                        break;
                    }
                case "Cut":
                    {
                        PerformCut();
                        break;
                    }
                case "Copy":
                    {
                        PerformCopy();
                        break;
                    }
                case "Paste":
                    {
                        PerformPaste();
                        break;
                    }
                case "Remove":
                    {
                        // Does nothing without an active annotation; otherwise each selected
                        // annotation is removed.
                        if (ataAnno.Annotations.ActiveAnnotation == null)
                        {
                            break;
                        }

                        foreach (AnnotationUI annotation in ataAnno.Annotations.SelectedAnnotations)
                        {
                            annotation.Remove();
                        }

                        break;
                    }
                case "Pointer":
                    {
                        // A click on the mode button already checked is ignored; otherwise the
                        // mode switches.
                        if (toolStripPointer.Checked)
                        {
                            break;
                        }

                        SwitchAnnotationAuthorMode(true);
                        break;
                    }
                case "Selection Tool":
                    {
                        if (toolStripSelection.Checked)
                        {
                            break;
                        }

                        SwitchAnnotationAuthorMode(false);
                        break;
                    }
                case "PDF Markup":
                    {
                        // Repeats the last markup type, or Underline before any has been chosen.
                        // Highlights are created directly; other types go through
                        // AddNewAnnotation, which applies template defaults.
                        if (_lastPdfAnnotation == null)
                        {
                            AddPdfMarkupAnnotation(PdfMarkupType.Underline);
                        }
                        else
                        {
                            if (_lastPdfAnnotation.MarkupType == PdfMarkupType.Highlight)
                            {
                                ataAnno.Annotations.CreateAnnotation(_lastPdfAnnotation.Clone() as AnnotationUI, CreateAnnotationMode.DontShowEditor);
                            }
                            else
                            {
                                AddNewAnnotation(_lastPdfAnnotation.Clone() as AnnotationUI);
                            }
                        }
                        break;
                    }
            }
        }

        private void thumbnailView1_ThumbnailCreated(object sender, ThumbnailEventArgs e)
        {
            // A thumbnail found in _tempImages is consumed once and skips annotation loading.
            // The thumbnail of the page shown loads the annotations for its frame; those of
            // other pages are loaded when their page is opened.
            if (_tempImages.Contains(e.Thumbnail))
            {
                _tempImages.Remove(e.Thumbnail);
            }
            else if (e.Thumbnail.FrameIndex == _PageNumber)
            {
                LoadFileAnnotations(e.Thumbnail);
                EnableDisableMenuAndToolbarItems();
            }
        }

        private void AddNewAnnotation(AnnotationUI annotation)
        {
            // Applies the template defaults first, then creates the annotation without showing an
            // editor.
            if (annotation == null)
            {
                return;
            }

            _templates.SetAnnotationDefaults(annotation);
            ataAnno.Annotations.CreateAnnotation(annotation, CreateAnnotationMode.DontShowEditor);
        }

        private AnnotationDataCollection ConvertForPdfExport(LayerCollection origLayers)
        {
            AnnotationDataCollection adc = new AnnotationDataCollection();
            foreach (LayerAnnotation layer in origLayers)
            {
                adc.Add(ConverPdfLayer(layer).Data);
            }

            return adc;
        }

        private LayerAnnotation ConverPdfLayer(LayerAnnotation layer)
        {
            LayerAnnotation newLayer = new LayerAnnotation();
            foreach (AnnotationUI anno in layer.Items)
            {
                if (anno is RectangleAnnotation)
                {
                    RectangleAnnotation rect = anno as RectangleAnnotation;
                    if (rect != null && rect.Translucent)
                    {
                        PdfMarkupAnnotation markup = new PdfMarkupAnnotation(null, PdfMarkupType.Highlight);
                        markup.Location = new PointF(0, 0);
                        markup.Size = rect.Size;
                        markup.Fill = rect.Fill;

                        markup.Quadrilaterals.Add(BoundingQuad(rect));
                        newLayer.Items.Add(markup);
                    }
                    else
                    {
                        newLayer.Items.Add(anno);
                    }
                }
            }

            return newLayer;
        }

        private QuadrilateralF BoundingQuad(AnnotationUI anno)
        {
            PointF tl = new PointF(anno.Bounds.X, anno.Bounds.Y);
            PointF tr = new PointF(anno.Bounds.X + anno.Bounds.Width, anno.Bounds.Y);
            PointF bl = new PointF(anno.Bounds.X, anno.Bounds.Y - anno.Bounds.Height);
            PointF br = new PointF(anno.Bounds.X + anno.Bounds.Width, anno.Bounds.Y - anno.Bounds.Height);

            return new QuadrilateralF(bl, br, tl, tr);
        }

        private void SavePdfAnnotations(string fileName, int page, AnnotateViewer av = null)
        {
            // av defaults to the viewer. The file is opened read-write, and the exporter writes
            // over it in place from position 0.
            if (av == null)
            {
                av = this.ataAnno;
            }

            if (av.Annotations.CurrentLayer != null)
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                {
                    PdfAnnotationDataExporter export = new PdfAnnotationDataExporter();
                    export.AlwaysEmbedAnnotationData = true;//embed annotation data into the pdf
                    AnnotationDataCollection annotationDataCollection = new AnnotationDataCollection();
                    annotationDataCollection.Add(ataAnno.Annotations.CurrentLayer.Data);

                    Size sz = av.Image.Size;
                    // One size and one resolution, both from the shown image, for the single-page
                    // file that SavePDFPage wrote.
                    SizeF[] originalSize = new SizeF[1] { new SizeF(sz.Width, sz.Height) };
                    Atalasoft.Imaging.Dpi[] currentResolution = new Atalasoft.Imaging.Dpi[1] { av.Image.Resolution };
                    // Existing annotations in the file are replaced rather than added to.
                    // An error during export reaches the caller, so the page is not saved.
                    export.OverwriteExistingAnnotations = true;
                    fs.Position = 0;
                    export.ExportOver(fs, originalSize, AnnotationUnit.Inch, currentResolution, annotationDataCollection);
                }
            }

        }

        private void SavePdfAnnotations(string fileName, AnnotateViewer av = null)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
            {
                fs.Position = 0;
                int pages = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                fs.Position = 0;
                SizeF[] sizes = new SizeF[pages];
                Dpi[] dpi = new Dpi[pages];

                for (int i = 0; i < pages; i++)
                {
                    ImageInfo io = RegisteredDecoders.GetImageInfo(fs, i);
                    sizes[i] = io.Size;
                    dpi[i] = io.Resolution;
                    fs.Position = 0;
                }

                AnnotationDataCollection adc = new AnnotationDataCollection();
                if (pages == 1)
                {
                    adc.Add(av.Annotations.Layers[0].Data);
                }
                else
                {
                    foreach (LayerAnnotation layer in av.Annotations.Layers)
                    {
                        adc.Add(layer.Data);
                    }
                }

                PdfAnnotationDataExporter export = new PdfAnnotationDataExporter();
                export.AlwaysEmbedAnnotationData = true;
                export.ExportOver(fs, sizes, AnnotationUnit.Inch, dpi, adc);
            }
        }

        /// <summary>
        /// Stores a fresh template in _lastPdfAnnotation and creates a clone of it. The template
        /// itself is never placed, so the PDF Markup button can clone it again.
        /// </summary>
        private void AddPdfMarkupAnnotation(PdfMarkupType markup)
        {
            switch (markup)
            {
                case PdfMarkupType.Highlight:
                    {
                        _lastPdfAnnotation = new PdfMarkupAnnotation(null, PdfMarkupType.Highlight);
                        _lastPdfAnnotation.Fill = new AnnotationBrush(Color.Yellow);

                        // Highlight is created here with a yellow fill and returns early, skipping
                        // the template defaults the other types receive.
                        ataAnno.Annotations.CreateAnnotation(_lastPdfAnnotation.Clone() as AnnotationUI, CreateAnnotationMode.DontShowEditor);

                        return;
                    }
                case PdfMarkupType.Squiggly:
                    {
                        _lastPdfAnnotation = new PdfMarkupAnnotation(null, PdfMarkupType.Squiggly);

                        if (ataAnno.Units != AnnotationUnit.Inch)
                        {
                            // Outside inch units the squiggle height is 4 over the horizontal
                            // resolution, e.g. 4 × 1/96 ≈ 0.042 at 96 dpi.
                            _lastPdfAnnotation.SquigglyHeight = 4 * (1f / ataAnno.Resolution.X);
                        }

                        break;
                    }
                case PdfMarkupType.Strikeout:
                    {
                        _lastPdfAnnotation = new PdfMarkupAnnotation(null, PdfMarkupType.Strikeout);

                        break;
                    }
                case PdfMarkupType.Underline:
                    {
                        _lastPdfAnnotation = new PdfMarkupAnnotation(null, PdfMarkupType.Underline);
                        break;
                    }
            }

            // squiggly, strike out, and underline should get here
            AddNewAnnotation(_lastPdfAnnotation.Clone() as AnnotationUI);
        }

        private void menuAddPdfLine_Click(object sender, EventArgs e)
        {
            // Creates a PDF line with template defaults. The toolbar switch has no case for this
            // button, so this handler is its only action.
            this.AddNewAnnotation(new PdfLineAnnotation());
        }

        private void menuAddPdfHighlighter_Click(object sender, EventArgs e)
        {
            AddPdfMarkupAnnotation(PdfMarkupType.Highlight);
        }

        private void menuAddPdfSquiggly_Click(object sender, EventArgs e)
        {
            AddPdfMarkupAnnotation(PdfMarkupType.Squiggly);
        }

        private void menuAddPdfStrikeout_Click(object sender, EventArgs e)
        {
            AddPdfMarkupAnnotation(PdfMarkupType.Strikeout);
        }

        private void menuAddPdfUnderline_Click(object sender, EventArgs e)
        {
            AddPdfMarkupAnnotation(PdfMarkupType.Underline);
        }

        /// <summary>
        /// Moving, resizing, rotating and creating annotations all mark the control as Modified.
        /// </summary>
        private void ataAnno_AnnotationMoved(object sender, AnnotationEventArgs e)
        {
            ProcessThumbnail(_PageNumber);
            this.Modified = true;
        }

        private void ataAnno_AnnotationResized(object sender, AnnotationEventArgs e)
        {
            ProcessThumbnail(_PageNumber);
            this.Modified = true;
        }

        private void ataAnno_AnnotationRotated(object sender, AnnotationEventArgs e)
        {
            ProcessThumbnail(_PageNumber);
            this.Modified = true;
        }

        private void ataAnno_AnnotationCreated(object sender, AnnotationEventArgs e)
        {
            ProcessThumbnail(_PageNumber);
            this.Modified = true;

            // New text and callout annotations open in edit mode. Every new annotation is selected
            // and given the context menu, then the buttons are refreshed.
            TextAnnotation text = e.Annotation as TextAnnotation;
            if (text != null)
            {
                text.EditMode = true;
            }

            CalloutAnnotation callout = e.Annotation as CalloutAnnotation;
            if (callout != null)
            {
                callout.EditMode = true;
            }

            e.Annotation.Selected = true;
            e.Annotation.ContextMenuStrip = contextMenuStrip1;
            EnableDisableMenuAndToolbarItems();
        }

        private void ataAnno_AnnotationClicked(object sender, AnnotationEventArgs e)
        {
            e.Annotation.ContextMenuStrip = contextMenuStrip1;
        }

        private void ataAnno_SelectionRectangleChanged(object sender, RubberbandEventArgs e)
        {
            // The rubber band's bounds become the selection rectangle. The control then returns to
            // author mode and selects only annotations lying wholly inside it.
            Rectangle rectangle = ataAnno.Selection.Bounds;
            RectangleF selectBounds = new RectangleF(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            SwitchAnnotationAuthorMode(true);
            ataAnno.Annotations.SelectFromBounds(selectBounds, true); // true = select annotations that are completely contained in bounds

        }

        private void RubberStampTool_Click(object sender, EventArgs e)
        {
            // Takes the stamp text from whichever item was clicked, e.g. DRAFT from a menu item or
            // Rubber Stamp from the button itself. Any other sender type fails the cast.
            AnnotationUI annotationUI = _defaultAnnotations.GetAnnotation(AnnotationType.RubberStamp) as RubberStampAnnotation;
            RubberStampAnnotation rubberStampAnnotationUI = (RubberStampAnnotation)annotationUI;
            if (sender is ToolStripDropDownButton)
            {
                rubberStampAnnotationUI.Text = ((ToolStripDropDownButton)sender).Text;
            }
            else
            {
                rubberStampAnnotationUI.Text = ((ToolStripMenuItem)sender).Text;
            }

            ataAnno.Annotations.CreateAnnotation(rubberStampAnnotationUI, CreateAnnotationMode.Edit);

        }

        /// <summary>
        /// A click in the viewer can change the active annotation, so the buttons are recomputed.
        /// </summary>
        private void ataAnno_Click(object sender, EventArgs e)
        {
            this.EnableDisableMenuAndToolbarItems();
        }

        private void ataAnno_MouseUp(object sender, MouseEventArgs e)
        {
            // Each axis on its own: the zone starts at the smaller coordinate, whichever way it was dragged.
            ZoneX = Math.Min(e.X, this._StartX);
            ZoneY = Math.Min(e.Y, this._StartY);
            // E.g. down at (50, 80) and up at (20, 100) gives ZoneX 20, ZoneY 80, ZoneW 30 and
            // ZoneH 20.
            ZoneW = Math.Abs(e.X - this._StartX);
            ZoneH = Math.Abs(e.Y - this._StartY);
        }
        private int _StartX = 0, _StartY = 0;
        /// <summary>
        /// Records the drag start and clears the zone, so readers see zeros until the button is
        /// released.
        /// </summary>
        private void ataAnno_MouseDown(object sender, MouseEventArgs e)
        {
            _StartX = e.X;
            _StartY = e.Y;
            ZoneX = 0;
            ZoneY = 0;
            ZoneW = 0;
            ZoneH = 0;
        }

        private void smallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Small, medium and large map to 100, 200 and 400 pixels per side through
            // ThumbnailSize.
            ThumbnailSize = 100;
        }

        private void mediumToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ThumbnailSize = 200;
        }

        private void largeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ThumbnailSize = 400;
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            // Enables each item only if the active annotation's type has the property that item
            // edits. Fill is also disabled for rubber stamps, matched by type name.
            Type at = ataAnno.Annotations.ActiveAnnotation.GetType();
            borderColorToolStripMenuItem.Enabled = (at.GetProperty("Outline") != null);
            fillColorToolStripMenuItem.Enabled = (at.GetProperty("Fill") != null) && at.Name != "RubberStampAnnotation";
            textColorToolStripMenuItem.Enabled = (at.GetProperty("FontBrush") != null);
            fontToolStripMenuItem.Enabled = (at.GetProperty("Font") != null);
        }

        private void borderColorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AnnotationPen pen = GetAnnotationPen(ataAnno.Annotations.ActiveAnnotation, "Outline");
            if (pen == null)
            {
                return;
            }

            // A cancelled dialog leaves the pen unchanged. For a hatched brush, the hatch
            // foreground changes instead of the pen color.
            Color c = GetColor(pen.Color);

            if (c != Color.Empty)
            {
                // if it is hatched, change the upper color
                if (pen.Brush != null && pen.Brush.FillType == FillType.Hatched)
                {
                    pen.Brush.HatchForeColor = c;
                }
                else
                {
                    pen.Color = c;
                }
            }

            // The defaults are updated even when nothing changed, so the next annotation of this
            // type copies the current style.
            UpdateAnnotationDefault(ataAnno.Annotations.ActiveAnnotation);
            ProcessThumbnail(_PageNumber);
        }

        private void fillColorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sets the solid brush color only; unlike border and text, hatched fills get no
            // separate handling here.
            AnnotationBrush brush = GetAnnotationBrush(ataAnno.Annotations.ActiveAnnotation, "Fill");
            if (brush == null)
            {
                return;
            }

            Color c = GetColor(brush.Color);

            if (c != Color.Empty)
            {
                brush.Color = c;
            }

            UpdateAnnotationDefault(ataAnno.Annotations.ActiveAnnotation);
            ProcessThumbnail(_PageNumber);
        }

        private void fontToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AnnotationUI annotation = ataAnno.Annotations.ActiveAnnotation;
            // The font is read through reflection. A type with no Font property, or whose value is
            // not an AnnotationFont, returns without showing a dialog.
            System.Reflection.PropertyInfo prop = annotation.GetType().GetProperty("Font");
            if (prop == null)
            {
                return;
            }

            AnnotationFont af = prop.GetValue(annotation, null) as AnnotationFont;
            if (af == null)
            {
                return;
            }

            // convert the FontStyles from atalasofts to the .NET ones
            FontStyle style = FontStyle.Regular;
            // Builds the .NET style from the four flags: bold and italic together give Bold |
            // Italic, and with none set it stays Regular.
            if (af.Bold)
            {
                style = FontStyle.Bold;
            }

            if (af.Italic)
            {
                style |= FontStyle.Italic;
            }

            if (af.Strikeout)
            {
                style |= FontStyle.Strikeout;
            }

            if (af.Underline)
            {
                style |= FontStyle.Underline;
            }

            // bring up the font dialog
            using (FontDialog dlg = new FontDialog())
            {
                dlg.Font = new Font(af.Name, af.Size, style);

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Builds a new AnnotationFont from the dialog's font and writes it back
                    // through the same property.
                    af = new AnnotationFont(dlg.Font.Name, dlg.Font.Size,
                            (dlg.Font.Bold), (dlg.Font.Italic),
                            (dlg.Font.Underline), (dlg.Font.Strikeout));

                    prop.SetValue(annotation, af, null);
                }
            }

            UpdateAnnotationDefault(annotation);
            ProcessThumbnail(_PageNumber);
        }

        private void textColorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Text color lives in the FontBrush property. A hatched brush gets a new hatch
            // foreground; any other brush gets a new color.
            AnnotationBrush brush = GetAnnotationBrush(ataAnno.Annotations.ActiveAnnotation, "FontBrush");
            if (brush == null)
            {
                return;
            }

            Color c = GetColor(brush.Color);
            if (c != Color.Empty)
            {
                // if it is hatched, change the high color
                if (brush.FillType == FillType.Hatched)
                {
                    brush.HatchForeColor = c;
                }
                else
                {
                    brush.Color = c;
                }
            }

            UpdateAnnotationDefault(ataAnno.Annotations.ActiveAnnotation);
            ProcessThumbnail(_PageNumber);
        }

        /// <summary>
        /// Indices captured when a thumbnail drag starts. The array is emptied after each drop, so
        /// a drop without a drag is ignored.
        /// </summary>
        private int[] dragDropIndex = new int[0];
        private void ataThumbPage_DragDrop(object sender, ThumbnailDropEventArgs e)
        {
            if (dragDropIndex.Length == 0)
            {
                return;
            }

            // Accepts insert positions from 0 to the item count inclusive; the count means after
            // the last page.
            if (e.InsertIndex < 0 || e.InsertIndex > ataThumbPage.Items.Count)
            {
                return;
            }
            try
            {
                string tempFilename = Files.TempFileExt("tif", "Sample Vendor");
                TiffFile tf = new TiffFile();
                using (System.IO.FileStream fs = new System.IO.FileStream(this.Image, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    tf.Read(fs);

                    if (_FileIsTiff)
                    {
                        // Moves only the first selected page. After removal the list is one
                        // shorter, so the insert position is clamped: with 4 pages, moving index 0
                        // to position 4 leaves 3 pages and inserts at 3, the end.
                        TiffDirectory td = tf.Images[dragDropIndex[0]];
                        tf.Images.RemoveAt(dragDropIndex[0]);
                        tf.Images.Insert(e.InsertIndex > tf.Images.Count ? tf.Images.Count : e.InsertIndex, td);
                        using (FileStream tempFS = new FileStream(tempFilename, FileMode.Create, FileAccess.ReadWrite))
                        {
                            tf.Save(tempFS);
                        }
                    }
                }

                // The rebuilt file is copied over the original after the source stream has closed,
                // and the thumbnails are then refreshed.
                System.IO.File.Copy(tempFilename, this.Image, true);
                RefreshPage(true);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Updating ImageCollection");
            }

            dragDropIndex = new int[0];
        }

        private void ataThumbPage_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Keeps the indices selected at drag start for the drop handler to read.
            dragDropIndex = ataThumbPage.SelectedIndices;
        }

        /// <summary>
        /// BurnAnnotations sets this for TIFF files. It tells the next page change to write the
        /// shown image into the file first.
        /// </summary>
        bool imageChanged;
        private void ataThumbPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ataThumbPage.SelectedItems.Count <= 0)
            {
                return;
            }

            // Writes the burnt image into the frame of the page being left, before PageNumber
            // changes, because the write uses _PageNumber.
            if (imageChanged)
            {
                string tempFilename = Files.TempFileExt("tif", "Sample Vendor");
                TiffFile tf = new TiffFile();
                using (FileStream fs = new FileStream(this.Image, FileMode.Open, FileAccess.ReadWrite))
                {
                    tf.Read(fs);
                    // Replaces the whole directory of that frame with the viewer's image,
                    // TIFF-encoded. The file is rebuilt in a temporary file and then copied over
                    // the original.
                    tf.Images[this._PageNumber] = new TiffDirectory(this.ataAnno.Image, new TiffEncoder());
                    using (FileStream tempFS = new FileStream(tempFilename, FileMode.Create, FileAccess.ReadWrite))
                    {
                        tf.Save(tempFS);
                    }
                }

                System.IO.File.Copy(tempFilename, this.Image, true);
                imageChanged = false;
            }

            // Changes page through the PageNumber setter, which does nothing when that page is
            // already shown. The frame is then opened again so the viewer shows it either way; a
            // failed open is reported as an invalid page.
            PageNumber = ataThumbPage.SelectedIndices[0] + 1;
            try
            {
                this.ataAnno.Open(this.Image, this._PageNumber);
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Page " + PageNumber.ToString() + " is an invalid or corupt image.", "Error Loading Page");
            }
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components only when called from Dispose rather than a
            // finalizer, then lets the base class release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.ataThumbPage = new Atalasoft.Imaging.WinControls.ThumbnailView();
            this.ataAnno = new Atalasoft.Annotate.UI.AnnotateViewer();
            this.toolStripAnnotations = new System.Windows.Forms.ToolStrip();
            this.toolStripSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripRectangle = new System.Windows.Forms.ToolStripButton();
            this.toolStripEllipse = new System.Windows.Forms.ToolStripButton();
            this.toolStripLine = new System.Windows.Forms.ToolStripButton();
            this.toolStripLines = new System.Windows.Forms.ToolStripButton();
            this.toolStripFreehand = new System.Windows.Forms.ToolStripButton();
            this.toolStripPolygon = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripHighlighter = new System.Windows.Forms.ToolStripButton();
            this.toolStripFreehandHighlighter = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripImage = new System.Windows.Forms.ToolStripButton();
            this.toolStripReferencedImage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripText = new System.Windows.Forms.ToolStripButton();
            this.toolStripCallout = new System.Windows.Forms.ToolStripButton();
            this.toolStripNote = new System.Windows.Forms.ToolStripButton();
            this.toolStripRubberStamp = new System.Windows.Forms.ToolStripDropDownButton();
            this.cLASSIFIEDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cONFIDENTIALToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dRAFTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iMPORTANTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tOPSECRETToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripRedaction = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripPdfMarkup = new System.Windows.Forms.ToolStripButton();
            this.toolStripPdfLine = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.PDFHighlightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PDFSquigglyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PDFStrikeoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PDFUnderlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSelection = new System.Windows.Forms.ToolStripButton();
            this.toolStripPointer = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripUndo = new System.Windows.Forms.ToolStripButton();
            this.toolStripRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripCut = new System.Windows.Forms.ToolStripButton();
            this.toolStripCopy = new System.Windows.Forms.ToolStripButton();
            this.toolStripPaste = new System.Windows.Forms.ToolStripButton();
            this.toolStripRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSplitThumbSize = new System.Windows.Forms.ToolStripSplitButton();
            this.smallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mediumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.borderColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fillColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitMain)).BeginInit();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            this.toolStripAnnotations.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.splitMain);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(795, 570);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(795, 595);
            this.toolStripContainer1.TabIndex = 0;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStripAnnotations);
            // 
            // splitMain
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.Location = new System.Drawing.Point(0, 0);
            this.splitMain.Name = "splitMain";
            // 
            // splitMain.Panel1
            // 
            this.splitMain.Panel1.Controls.Add(this.ataThumbPage);
            // 
            // splitMain.Panel2
            // 
            this.splitMain.Panel2.Controls.Add(this.ataAnno);
            this.splitMain.Size = new System.Drawing.Size(795, 570);
            this.splitMain.SplitterDistance = 234;
            this.splitMain.TabIndex = 3;
            this.splitMain.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitMain_SplitterMoved);
            // 
            // ataThumbPage
            // 
            this.ataThumbPage.AutoDragDrop = true;
            this.ataThumbPage.BackColor = System.Drawing.SystemColors.Window;
            this.ataThumbPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ataThumbPage.DragSelectionColor = System.Drawing.Color.Red;
            this.ataThumbPage.ForeColor = System.Drawing.SystemColors.WindowText;
            this.ataThumbPage.HighlightBackgroundColor = System.Drawing.SystemColors.Highlight;
            this.ataThumbPage.HighlightTextColor = System.Drawing.SystemColors.HighlightText;
            this.ataThumbPage.LoadErrorMessage = "";
            this.ataThumbPage.Location = new System.Drawing.Point(0, 0);
            this.ataThumbPage.Margins = new Atalasoft.Imaging.WinControls.Margin(4, 4, 4, 4);
            this.ataThumbPage.Name = "ataThumbPage";
            this.ataThumbPage.SelectionMode = Atalasoft.Imaging.WinControls.ThumbnailSelectionMode.Multiple;
            this.ataThumbPage.SelectionRectangleBackColor = System.Drawing.Color.Transparent;
            this.ataThumbPage.SelectionRectangleDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.ataThumbPage.SelectionRectangleLineColor = System.Drawing.Color.Black;
            this.ataThumbPage.Size = new System.Drawing.Size(234, 570);
            this.ataThumbPage.TabIndex = 1;
            this.ataThumbPage.ThumbnailBackground = null;
            this.ataThumbPage.ThumbnailOffset = new System.Drawing.Point(0, 0);
            this.ataThumbPage.ThumbnailSize = new System.Drawing.Size(100, 100);
            this.ataThumbPage.SelectedIndexChanged += new System.EventHandler(this.ataThumbPage_SelectedIndexChanged);
            this.ataThumbPage.ThumbnailDrop += new Atalasoft.Imaging.WinControls.ThumbnailDropEventHandler(this.ataThumbPage_DragDrop);
            this.ataThumbPage.ThumbnailCreated += new Atalasoft.Imaging.WinControls.ThumbnailEventHandler(this.thumbnailView1_ThumbnailCreated);
            this.ataThumbPage.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ataThumbPage_ItemDrag);
            this.ataThumbPage.Click += new System.EventHandler(this.ataThumbPage_Click);
            // 
            // ataAnno
            // 
            this.ataAnno.AntialiasDisplay = Atalasoft.Imaging.WinControls.AntialiasDisplayMode.ScaleToGray;
            this.ataAnno.DefaultSecurity = null;
            this.ataAnno.DisplayProfile = null;
            this.ataAnno.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ataAnno.Location = new System.Drawing.Point(0, 0);
            this.ataAnno.Magnifier.BackColor = System.Drawing.Color.White;
            this.ataAnno.Magnifier.BorderColor = System.Drawing.Color.Black;
            this.ataAnno.Magnifier.Size = new System.Drawing.Size(100, 100);
            this.ataAnno.Name = "ataAnno";
            this.ataAnno.OutputProfile = null;
            this.ataAnno.RotationSnapInterval = 0F;
            this.ataAnno.RotationSnapThreshold = 0F;
            this.ataAnno.Selection = null;
            this.ataAnno.Size = new System.Drawing.Size(557, 570);
            this.ataAnno.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            this.ataAnno.TabIndex = 2;
            this.ataAnno.ToolTip = null;
            this.ataAnno.UndoManager.Levels = 0;
            this.ataAnno.AnnotationCreated += new Atalasoft.Annotate.AnnotationEventHandler(this.ataAnno_AnnotationCreated);
            this.ataAnno.AnnotationMoved += new Atalasoft.Annotate.AnnotationEventHandler(this.ataAnno_AnnotationMoved);
            this.ataAnno.AnnotationResized += new Atalasoft.Annotate.AnnotationEventHandler(this.ataAnno_AnnotationResized);
            this.ataAnno.AnnotationRotated += new Atalasoft.Annotate.AnnotationEventHandler(this.ataAnno_AnnotationRotated);
            this.ataAnno.AnnotationClicked += new Atalasoft.Annotate.AnnotationEventHandler(this.ataAnno_AnnotationClicked);
            this.ataAnno.Click += new System.EventHandler(this.ataAnno_Click);
            this.ataAnno.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ataAnno_KeyDown);
            this.ataAnno.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ataAnno_KeyUp);
            this.ataAnno.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ataAnno_MouseDown);
            this.ataAnno.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ataAnno_MouseUp);
            this.ataAnno.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ataAnno_MouseWheel);
            // 
            // toolStripAnnotations
            // 
            this.toolStripAnnotations.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripAnnotations.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSave,
            this.toolStripSeparator3,
            this.toolStripRectangle,
            this.toolStripEllipse,
            this.toolStripLine,
            this.toolStripLines,
            this.toolStripFreehand,
            this.toolStripPolygon,
            this.toolStripSeparator6,
            this.toolStripHighlighter,
            this.toolStripFreehandHighlighter,
            this.toolStripSeparator7,
            this.toolStripImage,
            this.toolStripReferencedImage,
            this.toolStripSeparator8,
            this.toolStripText,
            this.toolStripCallout,
            this.toolStripNote,
            this.toolStripRubberStamp,
            this.toolStripRedaction,
            this.toolStripSeparator2,
            this.toolStripPdfLine,
            this.toolStripPdfMarkup,
            this.toolStripDropDownButton1,
            this.toolStripSeparator5,
            this.toolStripSelection,
            this.toolStripPointer,
            this.toolStripSeparator1,
            this.toolStripUndo,
            this.toolStripRedo,
            this.toolStripSeparator4,
            this.toolStripCut,
            this.toolStripCopy,
            this.toolStripPaste,
            this.toolStripRemove,
            this.toolStripSeparator9,
            this.toolStripSplitThumbSize});
            this.toolStripAnnotations.Location = new System.Drawing.Point(3, 0);
            this.toolStripAnnotations.Name = "toolStripAnnotations";
            this.toolStripAnnotations.Size = new System.Drawing.Size(730, 25);
            this.toolStripAnnotations.TabIndex = 3;
            this.toolStripAnnotations.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripAnnotations_ItemClicked);
            // 
            // toolStripSave
            // 
            this.toolStripSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSave.Image = global::Simple.FileEditor.Client.Properties.Resources.Save;
            this.toolStripSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSave.Name = "toolStripSave";
            this.toolStripSave.Size = new System.Drawing.Size(23, 22);
            this.toolStripSave.Text = "Save";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripRectangle
            // 
            this.toolStripRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRectangle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRectangle.Name = "toolStripRectangle";
            this.toolStripRectangle.Size = new System.Drawing.Size(23, 22);
            this.toolStripRectangle.Text = "Rectangle";
            // 
            // toolStripEllipse
            // 
            this.toolStripEllipse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripEllipse.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripEllipse.Name = "toolStripEllipse";
            this.toolStripEllipse.Size = new System.Drawing.Size(23, 22);
            this.toolStripEllipse.Text = "Ellipse";
            // 
            // toolStripLine
            // 
            this.toolStripLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripLine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripLine.Name = "toolStripLine";
            this.toolStripLine.Size = new System.Drawing.Size(23, 22);
            this.toolStripLine.Text = "Single Line";
            // 
            // toolStripLines
            // 
            this.toolStripLines.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripLines.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripLines.Name = "toolStripLines";
            this.toolStripLines.Size = new System.Drawing.Size(23, 22);
            this.toolStripLines.Text = "Connected Lines";
            // 
            // toolStripFreehand
            // 
            this.toolStripFreehand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripFreehand.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFreehand.Name = "toolStripFreehand";
            this.toolStripFreehand.Size = new System.Drawing.Size(23, 22);
            this.toolStripFreehand.Text = "Freehand";
            // 
            // toolStripPolygon
            // 
            this.toolStripPolygon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPolygon.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPolygon.Name = "toolStripPolygon";
            this.toolStripPolygon.Size = new System.Drawing.Size(23, 22);
            this.toolStripPolygon.Text = "Polygon";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripHighlighter
            // 
            this.toolStripHighlighter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripHighlighter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripHighlighter.Name = "toolStripHighlighter";
            this.toolStripHighlighter.Size = new System.Drawing.Size(23, 22);
            this.toolStripHighlighter.Text = "Highlighter";
            // 
            // toolStripFreehandHighlighter
            // 
            this.toolStripFreehandHighlighter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripFreehandHighlighter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripFreehandHighlighter.Name = "toolStripFreehandHighlighter";
            this.toolStripFreehandHighlighter.Size = new System.Drawing.Size(23, 22);
            this.toolStripFreehandHighlighter.Text = "Freehand Highlighter";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripImage
            // 
            this.toolStripImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripImage.Name = "toolStripImage";
            this.toolStripImage.Size = new System.Drawing.Size(23, 22);
            this.toolStripImage.Text = "Embedded Image";
            // 
            // toolStripReferencedImage
            // 
            this.toolStripReferencedImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripReferencedImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripReferencedImage.Name = "toolStripReferencedImage";
            this.toolStripReferencedImage.Size = new System.Drawing.Size(23, 22);
            this.toolStripReferencedImage.Text = "Referenced Image";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripText
            // 
            this.toolStripText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripText.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripText.Name = "toolStripText";
            this.toolStripText.Size = new System.Drawing.Size(23, 22);
            this.toolStripText.Text = "Text";
            // 
            // toolStripCallout
            // 
            this.toolStripCallout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripCallout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripCallout.Name = "toolStripCallout";
            this.toolStripCallout.Size = new System.Drawing.Size(23, 22);
            this.toolStripCallout.Text = "Callout";
            // 
            // toolStripNote
            // 
            this.toolStripNote.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripNote.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripNote.Name = "toolStripNote";
            this.toolStripNote.Size = new System.Drawing.Size(23, 22);
            this.toolStripNote.Text = "Sticky Note";
            // 
            // toolStripRubberStamp
            // 
            this.toolStripRubberStamp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRubberStamp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cLASSIFIEDToolStripMenuItem,
            this.cONFIDENTIALToolStripMenuItem,
            this.dRAFTToolStripMenuItem,
            this.iMPORTANTToolStripMenuItem,
            this.tOPSECRETToolStripMenuItem});
            this.toolStripRubberStamp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRubberStamp.Name = "toolStripRubberStamp";
            this.toolStripRubberStamp.Size = new System.Drawing.Size(13, 22);
            this.toolStripRubberStamp.Text = "Rubber Stamp";
            this.toolStripRubberStamp.Click += new System.EventHandler(this.RubberStampTool_Click);
            // 
            // cLASSIFIEDToolStripMenuItem
            // 
            this.cLASSIFIEDToolStripMenuItem.Name = "cLASSIFIEDToolStripMenuItem";
            this.cLASSIFIEDToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.cLASSIFIEDToolStripMenuItem.Text = "CLASSIFIED";
            this.cLASSIFIEDToolStripMenuItem.Click += new System.EventHandler(this.RubberStampTool_Click);
            // 
            // cONFIDENTIALToolStripMenuItem
            // 
            this.cONFIDENTIALToolStripMenuItem.Name = "cONFIDENTIALToolStripMenuItem";
            this.cONFIDENTIALToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.cONFIDENTIALToolStripMenuItem.Text = "CONFIDENTIAL";
            this.cONFIDENTIALToolStripMenuItem.Click += new System.EventHandler(this.RubberStampTool_Click);
            // 
            // dRAFTToolStripMenuItem
            // 
            this.dRAFTToolStripMenuItem.Name = "dRAFTToolStripMenuItem";
            this.dRAFTToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.dRAFTToolStripMenuItem.Text = "DRAFT";
            this.dRAFTToolStripMenuItem.Click += new System.EventHandler(this.RubberStampTool_Click);
            // 
            // iMPORTANTToolStripMenuItem
            // 
            this.iMPORTANTToolStripMenuItem.Name = "iMPORTANTToolStripMenuItem";
            this.iMPORTANTToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.iMPORTANTToolStripMenuItem.Text = "IMPORTANT";
            this.iMPORTANTToolStripMenuItem.Click += new System.EventHandler(this.RubberStampTool_Click);
            // 
            // tOPSECRETToolStripMenuItem
            // 
            this.tOPSECRETToolStripMenuItem.Name = "tOPSECRETToolStripMenuItem";
            this.tOPSECRETToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.tOPSECRETToolStripMenuItem.Text = "TOP SECRET";
            this.tOPSECRETToolStripMenuItem.Click += new System.EventHandler(this.RubberStampTool_Click);
            // 
            // toolStripRedaction
            // 
            this.toolStripRedaction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRedaction.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRedaction.Name = "toolStripRedaction";
            this.toolStripRedaction.Size = new System.Drawing.Size(23, 22);
            this.toolStripRedaction.Text = "Redaction";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripPdfMarkup
            // 
            this.toolStripPdfMarkup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPdfMarkup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPdfMarkup.Name = "toolStripPdfMarkup";
            this.toolStripPdfMarkup.Size = new System.Drawing.Size(23, 22);
            this.toolStripPdfMarkup.Text = "PDF Markup";
            // 
            // toolStripPdfLine
            // 
            this.toolStripPdfLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPdfLine.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPdfLine.Name = "toolStripPdfLine";
            this.toolStripPdfLine.Size = new System.Drawing.Size(23, 22);
            this.toolStripPdfLine.Text = "PDF Line";
            this.toolStripPdfLine.Click += new System.EventHandler(this.menuAddPdfLine_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PDFHighlightToolStripMenuItem,
            this.PDFSquigglyToolStripMenuItem,
            this.PDFStrikeoutToolStripMenuItem,
            this.PDFUnderlineToolStripMenuItem});
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(13, 22);
            this.toolStripDropDownButton1.Text = "PDF Markup Type";
            // 
            // PDFHighlightToolStripMenuItem
            // 
            this.PDFHighlightToolStripMenuItem.Name = "PDFHighlightToolStripMenuItem";
            this.PDFHighlightToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PDFHighlightToolStripMenuItem.Text = "Highlight";
            this.PDFHighlightToolStripMenuItem.Click += new System.EventHandler(this.menuAddPdfHighlighter_Click);
            // 
            // PDFSquigglyToolStripMenuItem
            // 
            this.PDFSquigglyToolStripMenuItem.Name = "PDFSquigglyToolStripMenuItem";
            this.PDFSquigglyToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PDFSquigglyToolStripMenuItem.Text = "Squiggly";
            this.PDFSquigglyToolStripMenuItem.Click += new System.EventHandler(this.menuAddPdfSquiggly_Click);
            // 
            // PDFStrikeoutToolStripMenuItem
            // 
            this.PDFStrikeoutToolStripMenuItem.Name = "PDFStrikeoutToolStripMenuItem";
            this.PDFStrikeoutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PDFStrikeoutToolStripMenuItem.Text = "Strikeout";
            this.PDFStrikeoutToolStripMenuItem.Click += new System.EventHandler(this.menuAddPdfStrikeout_Click);
            // 
            // PDFUnderlineToolStripMenuItem
            // 
            this.PDFUnderlineToolStripMenuItem.Name = "PDFUnderlineToolStripMenuItem";
            this.PDFUnderlineToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.PDFUnderlineToolStripMenuItem.Text = "Underline";
            this.PDFUnderlineToolStripMenuItem.Click += new System.EventHandler(this.menuAddPdfUnderline_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSelection
            // 
            this.toolStripSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSelection.Image = global::Simple.FileEditor.Client.Properties.Resources.RectangleSelection;
            this.toolStripSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSelection.Name = "toolStripSelection";
            this.toolStripSelection.Size = new System.Drawing.Size(23, 22);
            this.toolStripSelection.Text = "Selection Tool";
            // 
            // toolStripPointer
            // 
            this.toolStripPointer.Checked = true;
            this.toolStripPointer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripPointer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPointer.Image = global::Simple.FileEditor.Client.Properties.Resources.ControlInteractive;
            this.toolStripPointer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPointer.Name = "toolStripPointer";
            this.toolStripPointer.Size = new System.Drawing.Size(23, 22);
            this.toolStripPointer.Text = "Pointer";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripUndo
            // 
            this.toolStripUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripUndo.Image = global::Simple.FileEditor.Client.Properties.Resources.Undo;
            this.toolStripUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripUndo.Name = "toolStripUndo";
            this.toolStripUndo.Size = new System.Drawing.Size(23, 22);
            this.toolStripUndo.Text = "Undo";
            // 
            // toolStripRedo
            // 
            this.toolStripRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRedo.Image = global::Simple.FileEditor.Client.Properties.Resources.Redo;
            this.toolStripRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRedo.Name = "toolStripRedo";
            this.toolStripRedo.Size = new System.Drawing.Size(23, 22);
            this.toolStripRedo.Text = "Redo";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripCut
            // 
            this.toolStripCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripCut.Image = global::Simple.FileEditor.Client.Properties.Resources.Cut;
            this.toolStripCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripCut.Name = "toolStripCut";
            this.toolStripCut.Size = new System.Drawing.Size(23, 22);
            this.toolStripCut.Text = "Cut";
            // 
            // toolStripCopy
            // 
            this.toolStripCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripCopy.Image = global::Simple.FileEditor.Client.Properties.Resources.Copy;
            this.toolStripCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripCopy.Name = "toolStripCopy";
            this.toolStripCopy.Size = new System.Drawing.Size(23, 22);
            this.toolStripCopy.Text = "Copy";
            // 
            // toolStripPaste
            // 
            this.toolStripPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripPaste.Image = global::Simple.FileEditor.Client.Properties.Resources.Paste;
            this.toolStripPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPaste.Name = "toolStripPaste";
            this.toolStripPaste.Size = new System.Drawing.Size(23, 22);
            this.toolStripPaste.Text = "Paste";
            // 
            // toolStripRemove
            // 
            this.toolStripRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripRemove.Image = global::Simple.FileEditor.Client.Properties.Resources.Remove_32;
            this.toolStripRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripRemove.Name = "toolStripRemove";
            this.toolStripRemove.Size = new System.Drawing.Size(23, 22);
            this.toolStripRemove.Text = "Remove";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSplitThumbSize
            // 
            this.toolStripSplitThumbSize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSplitThumbSize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.smallToolStripMenuItem,
            this.mediumToolStripMenuItem,
            this.largeToolStripMenuItem});
            this.toolStripSplitThumbSize.Image = global::Simple.FileEditor.Client.Properties.Resources.ThumbSize;
            this.toolStripSplitThumbSize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitThumbSize.Name = "toolStripSplitThumbSize";
            this.toolStripSplitThumbSize.Size = new System.Drawing.Size(32, 22);
            this.toolStripSplitThumbSize.Text = "Thumbnail Size";
            // 
            // smallToolStripMenuItem
            // 
            this.smallToolStripMenuItem.Name = "smallToolStripMenuItem";
            this.smallToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.smallToolStripMenuItem.Text = "Small";
            this.smallToolStripMenuItem.Click += new System.EventHandler(this.smallToolStripMenuItem_Click);
            // 
            // mediumToolStripMenuItem
            // 
            this.mediumToolStripMenuItem.Name = "mediumToolStripMenuItem";
            this.mediumToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.mediumToolStripMenuItem.Text = "Medium";
            this.mediumToolStripMenuItem.Click += new System.EventHandler(this.mediumToolStripMenuItem_Click);
            // 
            // largeToolStripMenuItem
            // 
            this.largeToolStripMenuItem.Name = "largeToolStripMenuItem";
            this.largeToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.largeToolStripMenuItem.Text = "Large";
            this.largeToolStripMenuItem.Click += new System.EventHandler(this.largeToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.borderColorToolStripMenuItem,
            this.fillColorToolStripMenuItem,
            this.fontToolStripMenuItem,
            this.textColorToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(142, 92);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // borderColorToolStripMenuItem
            // 
            this.borderColorToolStripMenuItem.Name = "borderColorToolStripMenuItem";
            this.borderColorToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.borderColorToolStripMenuItem.Text = "Border Color";
            this.borderColorToolStripMenuItem.Click += new System.EventHandler(this.borderColorToolStripMenuItem_Click);
            // 
            // fillColorToolStripMenuItem
            // 
            this.fillColorToolStripMenuItem.Name = "fillColorToolStripMenuItem";
            this.fillColorToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.fillColorToolStripMenuItem.Text = "Fill Color";
            this.fillColorToolStripMenuItem.Click += new System.EventHandler(this.fillColorToolStripMenuItem_Click);
            // 
            // fontToolStripMenuItem
            // 
            this.fontToolStripMenuItem.Name = "fontToolStripMenuItem";
            this.fontToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.fontToolStripMenuItem.Text = "Font";
            this.fontToolStripMenuItem.Click += new System.EventHandler(this.fontToolStripMenuItem_Click);
            // 
            // textColorToolStripMenuItem
            // 
            this.textColorToolStripMenuItem.Name = "textColorToolStripMenuItem";
            this.textColorToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.textColorToolStripMenuItem.Text = "Text Color";
            this.textColorToolStripMenuItem.Click += new System.EventHandler(this.textColorToolStripMenuItem_Click);
            // 
            // SimpleViewer
            // 
            this.Controls.Add(this.toolStripContainer1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SimpleViewer";
            this.Size = new System.Drawing.Size(795, 595);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SimpleViewer_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SimpleViewer_KeyUp);
            this.MouseLeave += new System.EventHandler(this.SimpleViewer_MouseLeave);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitMain)).EndInit();
            this.splitMain.ResumeLayout(false);
            this.toolStripAnnotations.ResumeLayout(false);
            this.toolStripAnnotations.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #endregion
        private ToolStripContainer toolStripContainer1;
        private ToolStrip toolStripAnnotations;
        private ToolStripButton toolStripRectangle;
        private ToolStripButton toolStripEllipse;
        private ToolStripButton toolStripLine;
        private ToolStripButton toolStripLines;
        private ToolStripButton toolStripFreehand;
        private ToolStripButton toolStripPolygon;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton toolStripHighlighter;
        private ToolStripButton toolStripFreehandHighlighter;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton toolStripImage;
        private ToolStripButton toolStripReferencedImage;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton toolStripText;
        private ToolStripButton toolStripCallout;
        private ToolStripButton toolStripNote;
        private ToolStripDropDownButton toolStripRubberStamp;
        private ToolStripMenuItem cLASSIFIEDToolStripMenuItem;
        private ToolStripMenuItem cONFIDENTIALToolStripMenuItem;
        private ToolStripMenuItem dRAFTToolStripMenuItem;
        private ToolStripMenuItem iMPORTANTToolStripMenuItem;
        private ToolStripMenuItem tOPSECRETToolStripMenuItem;
        private ToolStripButton toolStripRedaction;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripUndo;
        private ToolStripButton toolStripRedo;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripCut;
        private ToolStripButton toolStripCopy;
        private ToolStripButton toolStripPaste;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripSelection;
        private ToolStripButton toolStripPointer;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem borderColorToolStripMenuItem;
        private ToolStripMenuItem fillColorToolStripMenuItem;
        private ToolStripMenuItem fontToolStripMenuItem;
        private ToolStripMenuItem textColorToolStripMenuItem;
        private ToolStripButton toolStripSave;
        private ToolStripSeparator toolStripSeparator3;
        private SplitContainer splitMain;
        private ThumbnailView ataThumbPage;
        private AnnotateViewer ataAnno;
        private ToolStripButton toolStripPdfMarkup;
        private ToolStripButton toolStripPdfLine;
        private ToolStripDropDownButton toolStripDropDownButton1;
        private ToolStripMenuItem PDFHighlightToolStripMenuItem;
        private ToolStripMenuItem PDFSquigglyToolStripMenuItem;
        private ToolStripMenuItem PDFStrikeoutToolStripMenuItem;
        private ToolStripMenuItem PDFUnderlineToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripRemove;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripSplitButton toolStripSplitThumbSize;
        private ToolStripMenuItem smallToolStripMenuItem;
        private ToolStripMenuItem mediumToolStripMenuItem;
        private ToolStripMenuItem largeToolStripMenuItem;

        /*
         * These are the event delegates for the events that are raised to the COM host.
         */
        public delegate void ClickEventHandler();
        public delegate void DblClickEventHandler();
        public delegate void ChangedEventHandler();

    };
}

/*
 * Wraps a hosted WPF image editor in a WinForms user control that COM clients can create, script
 * and receive events from. Each public member passes straight to the editor or to its `bd` object,
 * converting where the two sides differ: OLE colours, twips for position and size, and PDF
 * coordinates scaled between render and save resolution. The constructor sets the imaging licence
 * before the designer builds the editor, then subscribes to the editor's events so each one is
 * forwarded as a COM event. `RedactFile` either blacks out one given rectangle or turns text
 * patterns into regular expressions, finds matching areas and applies them to the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

using Simple.ControlLibrary;
using FileModel = Simple.ImageControls.FileModel;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Screen = Simple.ImageControls.Screen;
using Atalasoft.Imaging.Wpf;
using System.Windows.Annotations;
using Simple.ImageEdit;
using Simple.FileFunctions;
using Simple.ImageControls;
using Simple.OCREdit;

namespace Simple.FileEditor.Client
{
  [
  ClassInterface(ClassInterfaceType.None),
  Guid(ImageViewer.ClassId),
  ComSourceInterfaces(typeof(IInteropUserControlEvents))
  ]
  public partial class ImageViewer: UserControl, IInteropUserControl
  {
    /// <summary>
    /// `ClassId` is referenced by the Guid attribute on the class, so it fixes the COM class
    /// identity that registered clients look up.
    /// </summary>
    public const string ClassId = "11022eea-55a5-46e1-9eb7-7b222f224fd8";
    public const string InterfaceId = "f735fc85-cc1b-4507-a097-2c38f2f313c2";
    public const string EventsId = "52ca01a8-f25c-4cf8-b88b-f0a905ad91ad";
    #region COMRegistration
    /// <summary>
    /// Called by .NET COM registration when the assembly is registered, and the unregister function
    /// below when it is removed; both delegate to `ComRegistration`.
    /// </summary>
    [ComRegisterFunction, EditorBrowsable(EditorBrowsableState.Never)]
    static void Register(Type t)
    {
      ComRegistration.RegisterControl(t);
    }

    [ComUnregisterFunction, EditorBrowsable(EditorBrowsableState.Never)]
    static void Unregister(Type t)
    {
      ComRegistration.UnregisterControl(t);
    }
    #endregion

    public delegate void ClickEventHandler();
    public event ClickEventHandler Click;

    public delegate void DblClickEventHandler();
    public event DblClickEventHandler DblClick;

    public delegate void StartEventHandler(string EventText);
    public event StartEventHandler StartEvent;

    public delegate void FinishEventHandler(string EventText);
    public event FinishEventHandler FinishEvent;

    public delegate void FileListUpdatedHandler();
    public event FileListUpdatedHandler FileListUpdated;

    public delegate void SelectionRectDrawnHandler(int x, int y, int w, int h);
    public event SelectionRectDrawnHandler SelectionRectDrawn;

    public delegate void OCRZoneChangedHandler(int x, int y, int w, int h, int fieldNum);
    public event OCRZoneChangedHandler OCRZoneChanged;

    public delegate void OCRClickHandler(string Result);
    public event OCRClickHandler OCRClick;

    public delegate void FileChangedHandler(string NewFile);
    public event FileChangedHandler FileChanged;

    public delegate void PageChangedHandler(int NewPage);
    public event PageChangedHandler PageChanged;

    public delegate void ChangedEventHandler();
    public event ChangedEventHandler Changed;

    private void InteropUserControl_Click(object sender, EventArgs e)
    {
      // The check is needed because invoking an event with no subscribers would throw a
      // `NullReferenceException`; every Raise method below follows the same pattern.
      if (Click != null)
      {
        Click();
      }
    }

    private void InteropUserControl_DblClick(object sender, EventArgs e)
    {

      if (DblClick != null)
      {
        DblClick();
      }
    }

    #region IInteropUserControl Members

    /// <summary>
    /// Redeclared so the COM interface exposes `Visible`; it hides the base property but only reads
    /// and writes it, as `Enabled` does below.
    /// </summary>
    public bool Visible
    {
      get
      {
        return base.Visible;
      }
      set
      {
        base.Visible = value;
      }
    }

    public bool Enabled
    {
      get
      {
        return base.Enabled;
      }
      set
      {
        base.Enabled = value;
      }
    }

    /// <summary>
    /// COM clients pass colours as OLE colour integers, so both directions go through
    /// `ActiveXControlHelpers` to and from `System.Drawing.Color`.
    /// </summary>
    public int ForegroundColor
    {

      get { return ActiveXControlHelpers.GetOleColorFromColor(this.ForeColor); }
      set { this.ForeColor = ActiveXControlHelpers.GetColorFromOleColor(value); }
    }

    public int BackgroundColor
    {
      get { return ActiveXControlHelpers.GetOleColorFromColor(this.BackColor); }
      set { this.BackColor = ActiveXControlHelpers.GetColorFromOleColor(value); }
    }

    public bool Modified
    {
      get { return imgEdit.bd.Modified; }
    }

    /// <summary>
    /// The getter always returns null, and the setter always clears the base image, showing a
    /// message only when a non-null image was offered.
    /// </summary>
    public override Image BackgroundImage
    {
      get
      {
        return null;
      }
      set
      {
        if (value != null)
        {
          MessageBox.Show("Setting the background image of an Interop UserControl is not supported, please use a PictureBox instead.",
                          "Information");
        }

        base.BackgroundImage = null;
      }
    }
    #endregion

    private void InteropUserControl_LostFocus(object sender, EventArgs e)
    {
      ActiveXControlHelpers.HandleFocus(this);
    }

    public ImageViewer()
    {
      // Required for WPF Interop 
      WpfHost.Initialize();

      try
      {
        // The licence is set before any Atalasoft object exists, including the editor that
        // `InitializeComponent` creates below.
        Atalasoft.Licensing.AtalaLicense.SetAssemblyLicense(RedactionLicense);

        // An image is built and disposed straight away, so any exception it raises lands in the
        // catch below before `InitializeComponent` runs.
        Atalasoft.Imaging.AtalaImage image = new Atalasoft.Imaging.AtalaImage();
        image.Dispose();

        InitializeComponent();

        //Turn off the wpf menu
        imgEdit.bd.Menu.MenuVisibility = Visibility.Hidden;

        this.DoubleClick += new EventHandler(InteropUserControl_DblClick);
        // `base.Click` is the WinForms event; the parameterless `Click` declared in this class
        // hides it, so this handler forwards the WinForms click into the COM event.
        base.Click += new EventHandler(InteropUserControl_Click);
        this.LostFocus += new EventHandler(InteropUserControl_LostFocus);
        this.ControlAdded += new ControlEventHandler(InteropUserControl_ControlAdded);

        // Each editor event is routed to a Raise method of this class; the selection and OCR zone
        // handlers rescale coordinates for PDFs before forwarding.
        imgEdit.bd.SelectionRectDrawn += new FileModel.BrowserData.SelectionRectDrawnHandler(RaiseSelectionRectDrawn);
        imgEdit.bd.OCRZoneChanged += new FileModel.BrowserData.OCRZoneChangedHandler(RaiseOCRZoneChanged);
        imgEdit.bd.FileChanged += new FileModel.BrowserData.FileChangedHandler(RaiseFileChanged);
        imgEdit.bd.PageChanged += new FileModel.BrowserData.PageChangedHandler(RaisePageChanged);
        imgEdit.bd.FileListUpdated += new FileModel.BrowserData.FileListUpdatedHandler(RaiseFileListUpdated);
        imgEdit.bd.OCRClickDone += new FileModel.BrowserData.OCRClickHandler(RaiseOCRClick);
        imgEdit.bd.Changed += new FileModel.BrowserData.ChangedEventHandler(RaiseChanged);

        // The override below only calls the base, so this just runs the standard create-control
        // logic from the constructor.
        OnCreateControl();
      }
      catch (Exception ex)
      {
        // Exceptions are shown to the user and not rethrown, so construction completes even when
        // setup stopped partway; the inner exception is shown in full as a second message.
        MessageBox.Show(ex.Message);
        if (ex.InnerException != null)
        {
          MessageBox.Show(ex.InnerException.ToString());
        }
      }
    }

    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    protected override void WndProc(ref Message m)
    {
      // WM_SETFOCUS
      if (m.Msg == 7)
      {
        this.OnEnter(EventArgs.Empty);
      }
      // WM_PARENTNOTIFY (only check for WM_LBUTTONDOWN (513) and WM_MBUTTONDOWN (516))
      else if (m.Msg == 528 && (m.WParam.ToInt32() == 513 || m.WParam.ToInt32() == 516))
      {
        // `OnEnter` is raised only when focus is not already inside the control, so clicks on
        // children of a focused control do not raise `Enter` again.
        if (!this.ContainsFocus)
        {
          this.OnEnter(System.EventArgs.Empty);
        }
      }
      // WM_DESTROY
      else if (m.Msg == 2)
      {
        // `WM_DESTROY` can arrive while disposal is already under way; the guard keeps `Dispose`
        // from being entered a second time.
        if (!this.IsDisposed && !this.Disposing)
        {
          // Close the control when the parent is disposed
          this.Dispose();
        }
      }

      // The base procedure runs for every message, including the three handled above.
      base.WndProc(ref m);
    }

    private void InteropUserControl_ControlAdded(object sender, ControlEventArgs e)
    {
      // Every child added to the control is wired to `ValidationHandler` through the helper, so
      // the control can raise its own Leave and validation events.
      ActiveXControlHelpers.WireUpHandlers(e.Control, new EventHandler(this.ValidationHandler));
    }

    internal void ValidationHandler(object sender, EventArgs e)
    {
      // While focus is still somewhere inside the control nothing happens; Leave and validation
      // are only raised once focus has left the control entirely.
      if (this.ContainsFocus)
      {
        return;
      }

      this.OnLeave(e);
      if (this.CausesValidation)
      {
        CancelEventArgs ce = new CancelEventArgs();
        this.OnValidating(ce);
        // A cancelled `Validating` returns focus to the active child and skips `Validated`; with
        // no active child, `Validated` still runs.
        if (ce.Cancel && this.ActiveControl != null)
        {
          this.ActiveControl.Focus();
          return;
        }
        this.OnValidated(e);
      }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
    }

    private void RaiseSelectionRectDrawn()
    {
      if (SelectionRectDrawn != null)
      {
        // Coordinates are rescaled only for PDFs. For example, with `SaveResolution` 300 and
        // `RenderResolution` 150 the scale is 2, so `SelX` 50 is reported as 100; the int casts
        // truncate any fraction.
        double RenderScale = 1;
        if (FileTypes.IsPDF(imgEdit.bd.DisplayFile))
        {
          RenderScale = (double)imgEdit.bd.SaveResolution / (double)imgEdit.bd.RenderResolution;
        }
        SelectionRectDrawn((int)(imgEdit.bd.SelX * RenderScale), (int)(imgEdit.bd.SelY * RenderScale), (int)(imgEdit.bd.SelWidth * RenderScale), (int)(imgEdit.bd.SelHeight * RenderScale));
      }
    }

    private void RaiseOCRZoneChanged(int x, int y, int w, int h, int fieldNum)
    {
      if (OCRZoneChanged != null)
      {
        double RenderScale = 1;
        if (FileTypes.IsPDF(imgEdit.bd.DisplayFile))
        {
          RenderScale = (double)imgEdit.bd.SaveResolution / (double)imgEdit.bd.RenderResolution;
        }
        // The zone rectangle is scaled exactly like the selection rectangle, while `fieldNum` is
        // passed through unchanged.
        OCRZoneChanged((int)(x * RenderScale), (int)(y * RenderScale), (int)(w * RenderScale), (int)(h * RenderScale), fieldNum);
      }
    }

    private void RaiseOCRClick(string Result)
    {
      if (OCRClick != null)
      {
        OCRClick(Result);
      }
    }

    private void RaiseFileChanged(string newFile)
    {
      if (FileChanged != null)
      {
        FileChanged(newFile);
      }
    }

    private void RaiseChanged()
    {
      if (Changed != null)
      {
        Changed();
      }
    }

    private void RaisePageChanged(int newPage)
    {
      if (PageChanged != null)
      {
        PageChanged(newPage);
      }
    }

    private void RaiseFileListUpdated()
    {
      if (FileListUpdated != null)
      {
        FileListUpdated();
      }
    }

    public void StartProcessing()
    {
      if (StartEvent != null)
      {
        // Only `StartEvent` is raised here, always with the same fixed text.
        StartEvent("Starting Process");
      }
    }

    public string Image
    {
      get
      { return imgEdit.Image; }
      set
      { imgEdit.Image = value; }
    }

    public string DisplayFolder
    {
      get
      { return imgEdit.bd.DisplayFolder; }
      set
      { imgEdit.bd.DisplayFolder = value; }
    }

    public int PageCount
    {
      get { return imgEdit.PageCount; }
    }

    public int PageNumber
    {
      get { return imgEdit.PageNumber; }
      set { imgEdit.PageNumber = value; }
    }

    public int ColorDepth
    {
      get
      {
        try
        {
          // Returns 0 when no image is loaded, and also when any exception occurs while reading
          // the viewer.
          if (imgEdit.bd.ataAnno.ImageViewer.Image == null)
          {
            return 0;
          }

          return imgEdit.bd.ataAnno.ImageViewer.Image.ColorDepth;
        }
        catch
        {
          return 0;
        }
      }
    }

    public bool Processing
    {
      get
      {
        return imgEdit.bd.ProcessingInBackground;
      }
    }

    public void CancelProcessing()
    {
      imgEdit.bd.CancelCurrentOp();
    }

    public void ScrollThumbs()
    {
      try
      {
        // `ataThumbFolder` is cast to a WinForms `ThumbnailView`. The view scrolls to the last
        // item only when there are more than two, and any exception, including a failed cast, is
        // swallowed.
        int cnt = ((Atalasoft.Imaging.WinControls.ThumbnailView)imgEdit.bd.ataThumbFolder).Items.Count;
        if (cnt > 2)
        {
          ((Atalasoft.Imaging.WinControls.ThumbnailView)imgEdit.bd.ataThumbFolder).ScrollTo(((Atalasoft.Imaging.WinControls.ThumbnailView)imgEdit.bd.ataThumbFolder).Items[cnt - 1]);
        }
      }
      catch
      {
      }
    }

    public void ZoomTo(int x, int y, int w, int h)
    {
      // Callers pass coordinates in the same space the Raise methods report, so each value is
      // converted back to view scale before zooming.
      imgEdit.bd.ZoomTo(ScaleToView(x), ScaleToView(y), ScaleToView(w), ScaleToView(h));
    }

    private int ScaleToView(int coordinate)
    {
      // Inverse of the scaling in the raise methods, applied only to PDF files as there: with
      // RenderResolution 150 and SaveResolution 300, 200 becomes 100.
      if (!FileTypes.IsPDF(imgEdit.bd.DisplayFile))
      {
        return coordinate;
      }
      return (int)(coordinate * ((double)imgEdit.bd.RenderResolution / (double)imgEdit.bd.SaveResolution));
    }

    public string[] FileList
    {
      get
      {
        return imgEdit.bd.GetFileList();
      }
      set
      {
        // The setter clears `CurrentFileList` and refills it in the given order rather than
        // replacing the list, and the getter reads back through `GetFileList`.
        imgEdit.bd.CurrentFileList.Clear();
        foreach (string f in value)
        {
          imgEdit.bd.CurrentFileList.Add(f);
        }
      }
    }

    public double Zoom
    {
      get
      {
        return imgEdit.bd.PageZoom;
      }
      set
      {
        imgEdit.bd.PageZoom = value;
      }
    }

    public int ZoomMode
    {
      get
      {
        return (int)imgEdit.bd.ataAnno.ImageViewer.AutoZoom;
      }
      set
      {
        try
        {
          // The int is cast to `AutoZoomMode`, and any exception from the viewer is swallowed,
          // leaving the previous mode in place.
          imgEdit.bd.ataAnno.ImageViewer.AutoZoom = (AutoZoomMode)value;
        }
        catch
        {
        }
      }
    }

    public string PdfPassword
    {
      get
      {
        return imgEdit.bd.PdfPassword;
      }
      set
      {
        imgEdit.bd.PdfPassword = value;
      }
    }

    public bool MenuVisible
    {
      get
      {
        // The getter is true only for `Visible`, and the setter maps false to `Hidden`, the same
        // state the constructor sets.
        return imgEdit.bd.Menu.MenuVisibility == Visibility.Visible;
      }
      set
      {
        if (value == true)
        {
          imgEdit.bd.Menu.MenuVisibility = Visibility.Visible;
        }
        else
        {
          imgEdit.bd.Menu.MenuVisibility = Visibility.Hidden;
        }
      }
    }

    public void Exit()
    {
      try
      {
        // The layout is saved under the default empty name before the editor exits, and failures
        // from either step are swallowed.
        imgEdit.SaveLayout("");
        imgEdit.bd.Exit(null, null);
      }
      catch
      {
      }
    }

    public void LoadLayout(string fileName = "")
    {
      imgEdit.LoadLayout(fileName);
    }

    public void SaveLayout(string fileName = "")
    {
      imgEdit.SaveLayout(fileName);
    }

    public string GetLayoutString(bool base64 = false)
    {
      return imgEdit.GetLayoutString(base64);
    }

    public int left
    {
      set
      {
        // The setters take twips converted by `Screen.TwipsToPixelsX`/`Y`, while the getters
        // return raw pixels, so reading back does not give the value written. Each setter keeps
        // the other coordinate by reading its pixel getter.
        int newLeft = (int)Screen.TwipsToPixelsX(value);
        this.Location = new Point(newLeft, top);
      }
      get
      {
        return Location.X;
      }
    }

    public int top
    {
      set
      {
        int newTop = (int)Screen.TwipsToPixelsY(value);
        this.Location = new Point(left, newTop);
      }
      get
      {
        return Location.Y;
      }
    }

    public int width
    {
      set
      {
        int newWidth = (int)Screen.TwipsToPixelsX(value);
        this.Size = new Size(newWidth, height);
      }
      get
      {
        return Size.Width;
      }
    }

    public int height
    {
      set
      {
        int NewHeight = (int)Screen.TwipsToPixelsY(value);
        this.Size = new Size(width, NewHeight);
      }
      get
      {
        return this.Size.Height;
      }
    }

    public void BurnAnnotations(bool NewOnly = false)
    {
      // Only `NewOnly` true calls the synchronous `BurnAnnotations(true)`; otherwise
      // `BurnAnnotationsAsync` is called instead.
      if (NewOnly == true)
      {
        imgEdit.bd.BurnAnnotations(true);
      }
      else
      {
        imgEdit.bd.BurnAnnotationsAsync();
      }
    }

    public void SetFileTypes(string newTypes)
    {
      imgEdit.bd.ExtensionFilter = newTypes;
    }

    public string TextFileExtension
    {
      get
      {
        return imgEdit.bd.TextFileExtension;
      }
      set
      {
        imgEdit.bd.TextFileExtension = value;
      }
    }

    public bool FineReaderLicensed
    {
      get
      {
        return imgEdit.bd.FineReaderLicensed;
      }
      set
      {
        imgEdit.bd.FineReaderLicensed = value;
      }
    }

    public string WebViewerFileTypes
    {
      get
      {
        return imgEdit.bd.WebViewerFileTypes;
      }
      set
      {
        imgEdit.bd.WebViewerFileTypes = value;
      }
    }

    public void SetMouseAction(int ActionType)
    {
      // `OCRClickMode` is reset first, so only action 5 leaves it on when this returns.
      imgEdit.bd.OCRClickMode = false;

      switch (ActionType)
      {
        case 0:                    //MouseZoom
          imgEdit.bd.MouseZoom = true;
          break;
        case 2:                    //MouseSelect
          imgEdit.bd.MouseSelect = true;
          imgEdit.bd.ShowImageViewer();
          break;
        // Action 3 behaves exactly like action 2. Action 1 and any unlisted value fall to the
        // default case and set `MouseNone`.
        case 3:
          imgEdit.bd.MouseSelect = true;
          imgEdit.bd.ShowImageViewer();
          break;
        case 4:
          imgEdit.bd.MousePan = true;
          break;
        case 5:
          //OCRSelect
          imgEdit.bd.MouseSelect = true;
          imgEdit.bd.OCRClickMode = true;
          imgEdit.bd.ShowImageViewer();
          break;
        default:
          imgEdit.bd.MouseNone = true;
          break;
      }
    }

    public void RefreshFile()
    {
      imgEdit.bd.RefreshFile();
    }

    public void RefreshPage()
    {
      imgEdit.bd.RefreshPage();
    }

    public void ClearDisplay(bool ClearFolder)
    {
      imgEdit.ClearDisplay(ClearFolder);
    }

    public void DrawZones(string[] coordinates)
    {
      imgEdit.bd.AddRectangles(coordinates);
    }

    public void DrawZone(string coordinates)
    {
      // A single zone string is wrapped in a one-element array so it takes the same
      // `AddRectangles` path as `DrawZones`.
      imgEdit.bd.AddRectangles(new string[] { coordinates });
    }

    public int SaveResolution
    {
      get
      {
        return imgEdit.bd.SaveResolution;
      }
      set
      {
        imgEdit.bd.SaveResolution = value;
      }
    }

    public void ThumbnailMode(bool FileThumbsOnly)
    {
      if (FileThumbsOnly == true)
      {
        // The current layout is saved under the default name before the scan layout loads, so the
        // else branch can restore it by reloading that name.
        imgEdit.SaveLayout("");
        imgEdit.LoadLayout("scan");
      }
      else
      {
        imgEdit.LoadLayout("");
      }
    }

    public void SetFileParams(bool NumberFirstFile, int PageNumberLength, string FileNameSeparator, string PageSeparator)
    {
      ((FileBase)imgEdit.bd.annoEdit).FileNumberLength = PageNumberLength;
      ((FileBase)imgEdit.bd.annoEdit).NumberFirstFile = NumberFirstFile;
      ((FileBase)imgEdit.bd.annoEdit).FileSeparator = FileNameSeparator;
      ((FileBase)imgEdit.bd.annoEdit).PageSeparator = PageSeparator;
    }

    public void RedactFile(string FileName, ref string[] RedactPatterns)
    {
      // A missing file and a null or empty pattern array all return without logging or changing
      // anything.
      if (!File.Exists(FileName))
      {
        return;
      }
      if (RedactPatterns == null)
      {
        return;
      }
      if (RedactPatterns.Length == 0)
      {
        return;
      }
      try
      {
        List<PdfRedactor.Area> areas;

        // A single bracket zone "[l,t,r,b]" redacts that page region directly - no OCR pass required.
        // A bracketed entry with fewer than four values is a pattern, such as a character class.
        if (RedactPatterns.Length <= 2 && RedactPatterns[0].StartsWith("[") && RedactPatterns[0].EndsWith("]") && RedactPatterns[0].Split(',').Length >= 4)
        {
          // For example, "[10,20,300,400]" loses its brackets and splits into 10, 20, 300 and 400,
          // which are passed to `ZoneArea` with `SaveResolution` and no OCR search.
          string[] zone = RedactPatterns[0].Replace("[", "").Replace("]", "").Split(new Char[] { ',' });
          // Values after the fourth are ignored.
          areas = new List<PdfRedactor.Area> { PdfRedactor.ZoneArea(0,
            Strings.CInt(zone[0], 0), Strings.CInt(zone[1], 0), Strings.CInt(zone[2], 0), Strings.CInt(zone[3], 0), imgEdit.bd.SaveResolution) };
        }
        else
        {
          // Template mode applies only to exactly two entries with an empty second one. For
          // example, {"AB-####", ""} converts the first entry as a template, and the empty second
          // entry is skipped by the blank check.
          bool templates = RedactPatterns.Length == 2 && string.IsNullOrEmpty(RedactPatterns[1]);
          List<Regex> patterns = new List<Regex>();
          foreach (string pattern in RedactPatterns)
          {
            if (string.IsNullOrWhiteSpace(pattern))
            {
              continue;
            }
            string rx = RedactPattern(pattern, templates);
            if (!string.IsNullOrEmpty(rx))
            {
              // Patterns whose conversion is empty are dropped. Each regex gets a 10-second match
              // timeout, and a timeout ends up in the catch below.
              patterns.Add(new Regex(rx, RegexOptions.None, TimeSpan.FromSeconds(10)));
            }
          }
          areas = PdfRedactor.FindMatches(FileName, patterns);
        }

        // When nothing matches, the file is left untouched and only an info message is logged.
        if (areas.Count == 0)
        {
          Diag.Info("Redact: nothing to redact in " + FileName);
          return;
        }
        int applied = PdfRedactor.Apply(FileName, areas);
        // The display is refreshed only if areas were applied and the redacted file is the one
        // shown, comparing paths without regard to case.
        if (applied > 0 && string.Equals(imgEdit.bd.DisplayFile, FileName, StringComparison.OrdinalIgnoreCase))
        {
          imgEdit.bd.RefreshFile();
        }
      }
      catch (Exception ex)
      {
        // Failures are logged rather than thrown, so callers cannot tell from this method whether
        // redaction happened; `RedactPatterns` is passed by ref but only read.
        Diag.Error(string.Format("Redaction of {0} failed - the document was NOT redacted: {1}",
                                 FileName, Strings.ExMessage(ex, " - ")));
      }
    }

    // ^^^ prefix -> the rest as a regex, text with [ or { passes through as a regex,
    // a template goes through the OCR template conversion, else a case-insensitive literal
    private static string RedactPattern(string s, bool template)
    {
      // The prefix test comes first, so "^^^[0-9]+" yields "[0-9]+". The bracket test comes before
      // templates, so template text containing [ or { is used as a regex unchanged.
      if (s.StartsWith("^^^"))
      {
        return s.Substring(3);
      }
      if (s.Contains("[") || s.Contains("{"))
      {
        return s;
      }
      if (template)
      {
        return OCRMatch.TemplateToRegex(s, "|");
      }
      // For example, "John Smith" becomes "(?i:John\ Smith)", since `Regex.Escape` also escapes
      // the space.
      return "(?i:" + Regex.Escape(s) + ")";
    }

    public void Save(bool force, bool burn)
    {
      // `burn` is passed as both the second and third arguments of `bd.Save`.
      imgEdit.bd.Save(force, burn, burn);
    }

    /// <summary>
    /// Passed to `SetAssemblyLicense` at the start of the constructor, before any imaging object is
    /// created.
    /// </summary>
    private const string RedactionLicense = "YOUR_ATALASOFT_LICENSE_XML";
  }
}

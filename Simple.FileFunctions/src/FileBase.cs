/*
 * Base for file conversion and page operations: it holds output settings (compression, JPEG
 * quality, PDF resolution, colour conversion, file and page naming), progress and status state
 * raised through PropertyChanged, and trace logging. Its virtual operation methods only check
 * source and destination paths and types through CheckSourceDest, and failures go to the HandleErr
 * delegate. A run calls StartProgress, then UpdateFileProgress once per file or UpdatePageProgress
 * once per page, then EndProgress. StartProgress returns false until the previous run's
 * EndProgress has set ProcessComplete again.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace Simple.FileFunctions
{
	public abstract class FileBase : DependencyObject, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public enum CompressionType { None, Group4, LZW, JPEG, JPEG7, J2000 };
		public enum ConvertOption { Auto, BlackAndWhite, Color, Grayscale, None };

		private bool _NumberFirstFile = false;
		private bool _CancelCurrentOp = false;
		/// <summary>
		/// Set by StartProgress and indexed by UpdateFileProgress; ClearProgress nulls it.
		/// </summary>
		private string[] _FilesToProcess;
		private int _CurrentProgress = 0;
		private int _progressMax = 0;
		private int _currentFilePages = 0;
		private int _totalPages = 0;
		private string _StatusMessage;
		/// <summary>
		/// True when progress counts single pages, false when it counts whole files using their
		/// page counts.
		/// </summary>
		private bool _pageProgress;

		/// <summary>
		/// Optional page count for each entry of FilesToProcess, indexed the same way; when null,
		/// UpdateFileProgress counts each file as one page.
		/// </summary>
		public int[] PageCounts;

		public int JpegQuality = 100;
		public int PDFXResolution = 300;
		public int PDFYResolution = 300;
		public int PDFAdjustedHeight = 792;

		public ConvertOption ColorConvert = ConvertOption.None;
		public bool AutoBinarize = true;

		public CompressionType BWCompression = CompressionType.Group4;
		public CompressionType ColorCompression = CompressionType.JPEG;

		private int _FileNumberLength = 4;
		private string _FileSeparator = "_";
		private string _PageSeparator = ((Char)12).ToString();

		public Log ProcLog = new Log();

		public Exception LastException;

		public string LogSegment = "";

		private string _FileBeingProcessed = string.Empty;
		private bool _processComplete = true;

        /// <summary>
        /// DefaultErrHandler is subscribed here so HandleErr is never null after construction; more
        /// handlers such as LogErrHandler can be added with +=.
        /// </summary>
        public FileBase()
        {
			this.HandleErr += DefaultErrHandler;
        }

		public virtual void New() { }

		public virtual void SetJpegQuality(int NewValue, int BWCompType, int ColorCompType)
		{
			System.Diagnostics.Trace.WriteLine(String.Format("Setting JPEG Quality, Compression Type BW, Compression Type Color: {0}, {1}, {2}",NewValue, BWCompType, ColorCompType));
			// A quality outside 1..100 is ignored, but both compression values are still applied.
			if (NewValue > 0 && NewValue <= 100)
				JpegQuality = NewValue;
			// The ints are cast without a range check, so they follow the CompressionType
			// declaration order (0 None, 1 Group4, 2 LZW, 3 JPEG and so on).
			BWCompression = (CompressionType)BWCompType;
			ColorCompression = (CompressionType)ColorCompType;
		}

		public virtual void SetPDFResolution(int xres, int yres)
		{
			// Both values must lie in 1..9999 or the whole call is ignored; the message is logged
			// only when a value actually changes.
			if (xres > 0 && xres < 10000 && yres > 0 && yres < 10000)
				if (PDFXResolution != xres || PDFYResolution != yres)
				{
					Diag.Write(String.Format("Setting PDF X, Y Resolution to: {0}, {1}", xres, yres), DiagLevel.Verbose);
					PDFXResolution = xres;
					PDFYResolution = yres;
				}
		}

		public virtual void SetColorConvertOption(int ColorConvertSetting)
		{
			// The int follows the ConvertOption order (0 Auto through 4 None).
			ConvertOption NewOption = (ConvertOption)(ColorConvertSetting);

			if (ColorConvert == NewOption)
				return;
			Diag.Write(String.Format("Setting Color Conversion to: {0}", ColorConvertSetting), DiagLevel.Verbose);
			ColorConvert = NewOption;
		}

		public int FileNumberLength
		{
			get { return _FileNumberLength; }
			set
			{
				// Lengths outside 1..24 are dropped without notice.
				if (value > 0 && value < 25)
				{
					_FileNumberLength = value;
					PropertyChanged.Notify(() => this.FileNumberLength);
				}
			}
		}

		public bool NumberFirstFile
		{
			get => _NumberFirstFile;
			set { _NumberFirstFile = value; PropertyChanged.Notify(() => NumberFirstFile); }
		}
		public string FileSeparator
		{
			get => _FileSeparator;
			set { _FileSeparator = value; PropertyChanged.Notify(() => FileSeparator); }
		}
		public string PageSeparator
		{
			get => _PageSeparator;
			// Unlike the other settings, this setter raises no PropertyChanged.
			set { _PageSeparator = value; }
		}
		public delegate void ErrorHandler(Exception ex, bool warn = false, string title = "");
		public ErrorHandler HandleErr;

		public string LogFile
		{
			get { return ProcLog.LogFile; }
			set
			{
				ProcLog.LogFile = value;
				// A null or empty path flushes pending output and removes every trace listener,
				// which also turns off trace logging from other parts of the program.
				if (String.IsNullOrEmpty(value))
				{
					Trace.Flush();
					while (Trace.Listeners.Count > 0)
						Trace.Listeners.RemoveAt(0);
					return;
				}
				// A segment is put before the extension, e.g. "C:\logs\run.txt" with LogSegment
				// "A" becomes "C:\logs\run_A.txt".
				if (!String.IsNullOrEmpty(LogSegment))
					ProcLog.LogFile = Path.GetDirectoryName(value) + "\\" + Path.GetFileNameWithoutExtension(value) + "_" + LogSegment + Path.GetExtension(value);
				try
				{
					Trace.Flush();
					// Listeners are named after their file path, so a second set with the same
					// path returns here instead of adding a duplicate writer.
					foreach (Object o in Trace.Listeners)
						if (o is DateTimeTextWriterTraceListener)
						{
							if (((DateTimeTextWriterTraceListener)o).Name == ProcLog.LogFile)
								return;
						}
					DateTimeTextWriterTraceListener myTextListener = new DateTimeTextWriterTraceListener(ProcLog.LogFile);
					myTextListener.Name = ProcLog.LogFile;
					Trace.Listeners.Add(myTextListener);
					Trace.AutoFlush = true;
				}
				catch { }
			}
		}
		public void LogErrHandler(Exception ex, bool warn = false, string title = "")
		{
			if (warn)
				ProcLog.Append("Warning in Module: " + title + "; Message: " + ex.Message, "", DiagLevel.Warning);
			else
				ProcLog.Append("Error in Module: " + title + "; Message: " + ex.Message, "", DiagLevel.Error);
		}

		public bool CancelCurrentOp
		{
			get { return _CancelCurrentOp; }
			set
			{
				// Acting only on a change keeps repeated cancels from stacking the "(Cancel
				// Pending)" prefix on the status.
				if (value != _CancelCurrentOp)
				{
					_CancelCurrentOp = value;
					if (_CancelCurrentOp)
					{
						if (String.IsNullOrEmpty(StatusMessage))
							StatusMessage = "(Cancel Pending) Finishing last operation";
						else
							StatusMessage = "(Cancel Pending) " + StatusMessage;
						Trace.WriteLine("Cancel Was Clicked");
					}
					PropertyChanged.Notify(() => CancelCurrentOp);
				}
			}
		}
		public string[] FilesToProcess { get => _FilesToProcess; set => _FilesToProcess = value; }
		public string FileBeingProcessed
		{
			get => _FileBeingProcessed;
			set
			{
				if (_FileBeingProcessed != value)
				{
					_FileBeingProcessed = value;
					PropertyChanged.Notify(() => FileBeingProcessed);
				}
			}
		}
		public int CurrentProgress
		{
			get => _CurrentProgress;
			set => _CurrentProgress = value;
		}
		public int ProgressMax
		{
			get => _progressMax;
			set
			{
				_progressMax = value;
				PropertyChanged.Notify(() => ProgressMax);
			}
		}
		public int CurrentFilePages
		{
			get => _currentFilePages;
			set
			{
				_currentFilePages = value;
				PropertyChanged.Notify(() => CurrentFilePages);
			}
		}
		public int TotalPages
		{
			get => _totalPages;
			set
			{
				_totalPages = value;
				PropertyChanged.Notify(() => TotalPages);
			}
		}
		public string StatusMessage
		{
			get => _StatusMessage;
			set
			{
				// Only if the StatusMessage is changing, set the new value into the field _StatusMessage so that it doesn't update view more than necessary
				if (value != _StatusMessage)
				{
					_StatusMessage = value;
					// Don't log any empty messages
					if (!String.IsNullOrWhiteSpace(value))
						Diag.Write(String.Format("Status: {0}", _StatusMessage), DiagLevel.Verbose);
					PropertyChanged.Notify(() => StatusMessage);
				}
			}
		}
		public bool ProcessComplete { get => _processComplete; set => _processComplete = value; }

		/// <summary>
		/// Per-page counting: each call adds one to CurrentProgress and passes back the cancel flag
		/// for the caller to check. It also switches the run into page mode, so UpdateFileProgress
		/// stops adding file page counts after that.
		/// </summary>
		public void UpdatePageProgress(out bool cancel)
		{
			cancel = CancelCurrentOp;
			_pageProgress = true;
			CurrentProgress++;
			StatusMessage = String.Format("Processing: {0} ({1} pages) {2}/{3}", Files.GetFileName(FileBeingProcessed), CurrentFilePages, CurrentProgress, ProgressMax);
		}
		public bool StartProgress(int PageCount, string[] FileList = null, string ProcessName = "")
		{
			try
			{
				// This flag works as a guard against overlapping runs: a second StartProgress
				// before EndProgress returns false and changes nothing.
				if (_processComplete)
					_processComplete = false;
				else
					return false;
				ClearProgress();
				FilesToProcess = FileList;
				// With no file list, progress is counted per page via UpdatePageProgress; with a
				// list, per file via UpdateFileProgress.
				if (FileList == null)
					_pageProgress = true;
				else
					_pageProgress = false;
				ProgressMax = PageCount;
				// Care about total pages in a file for display;
				TotalPages = PageCount;
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine(String.Format("Exception in StartProgress: {0}", e.Message));
				return false;
			}
		}
		/// <summary>
		/// Before moving to the file at CurrentIndex, this adds the pages of the previous file.
		/// With PageCounts {3, 5}: index 0 adds 0 (cleared by ClearProgress) and sets 3 pages;
		/// index 1 adds 3 and sets 5; EndProgress then adds 5, giving 8.
		/// </summary>
		public void UpdateFileProgress(int CurrentIndex)
		{
			try
			{
				// Note: _currentFilePages records the number of pages in the previous file since it gets updated after it's used in StatusMessage
				if (!_pageProgress)
					CurrentProgress += CurrentFilePages;
				FileBeingProcessed = FilesToProcess[CurrentIndex];
				if (PageCounts == null)
					CurrentFilePages = 1;
				else
					CurrentFilePages = PageCounts[CurrentIndex];
				StatusMessage = String.Format("Processing: {0} ({1} pages) {2}/{3}", Files.GetFileName(FileBeingProcessed), CurrentFilePages, CurrentProgress, ProgressMax);
			}
			catch { }
		}
		public void EndProgress()
		{
			// The last file's pages are counted here, since no further UpdateFileProgress call
			// adds them; a cancelled run skips them.
			if (!CancelCurrentOp && !_pageProgress)
				CurrentProgress += CurrentFilePages;
			// A run that counted nothing but had no error and no cancel still reports one page
			// processed.
			if (CurrentProgress < 1 && LastException == null && !CancelCurrentOp)
				CurrentProgress = 1;
			ProcessComplete = true;
			StatusMessage = String.Format("Processing complete. {0} pages processed.", CurrentProgress);
		}
		public void ClearProgress()
		{
			// The CancelCurrentOp setter only changes the status when set to true, so clearing it
			// here leaves the status to the next line.
			CancelCurrentOp = false;
			CurrentProgress = 0;
			CurrentFilePages = 0;
			StatusMessage = "";
			FilesToProcess = null;
			FileBeingProcessed = string.Empty;
			LastException = null;
		}

		/// <summary>
		/// Besides tracing, this stores the exception in LastException, which EndProgress checks,
		/// and shows its message as the status.
		/// </summary>
		private void DefaultErrHandler(Exception ex, bool warn = false, string title = "")
		{
			if (warn)
				System.Diagnostics.Trace.WriteLine(String.Format("Warning Was Thrown: {0} {1}", title, ex.Message));
			else
				System.Diagnostics.Trace.WriteLine(String.Format("Exception Was Thrown: {0} {1}", title, ex.Message));
			StatusMessage = ex.Message;
			this.LastException = ex;
		}

		private string ConvertToSeconds(long ms)
		{
			if (ms >= 1000)
				return ms.ToString().Substring(0, ms.ToString().Length - 3) + "." + ms.ToString().Substring(ms.ToString().Length - 3);
			return "0." + ms.ToString();
		}
		/// <summary>
		/// A null DestFile skips the destination checks, as ConvertFiles uses. Each name must match
		/// the image extension list, pdf or txt; any failure is thrown and caught below, so callers
		/// get false and HandleErr gets the exception. On success FileBeingProcessed becomes
		/// DestFile, which may be null.
		/// </summary>
		protected bool CheckSourceDest(string[] SourceFile, string DestFile, bool MultiPageOutput = false)
		{
			try
			{
				if (DestFile != null)
				{
					// With MultiPageOutput, the destination type must also accept more than one
					// page.
					if (MultiPageOutput && !FileTypes.IsMultiPage(DestFile))
						throw new Exception("Cannot append pages to single page file " + DestFile);
					if (!FileTypes.IsInType(DestFile, new string[] { "jpg,jp2,jpe,gif,png,bmp,tif,ico,wbmp,tla,pcd,pcx,tga,heif,heic,emf,raw,raf,dcm,cr2,nef,arw" }) && !FileTypes.IsInType(DestFile, new string[] { "pdf" }) && !FileTypes.IsInType(DestFile, new string[] { "txt" }))
						throw new Exception("Output file not a valid image " + DestFile);
				}
				foreach (string File in SourceFile)
				{
					if (!System.IO.File.Exists(File))
						throw new Exception("File not found " + File);
					if (!FileTypes.IsInType(File, new string[] { "jpg,jp2,jpe,gif,png,bmp,tif,ico,wbmp,tla,pcd,pcx,tga,heif,heic,emf,raw,raf,dcm,cr2,nef,arw" }) && !FileTypes.IsInType(File, new string[] { "pdf" }) && !FileTypes.IsInType(File, new string[] { "txt" }))
						throw new Exception("Source file not a valid image " + File);
				}
				FileBeingProcessed = DestFile;
				return true;
			}
			catch (Exception e)
			{
				HandleErr(e);
				return false;
			}
		}

		/// <summary>
		/// The array grows by one and is copied on every add; a null array starts at length one.
		/// </summary>
		public void AddFrame(ref FileFramePair[] ffpArray, FileFramePair ffpNew)
		{
			if (ffpArray == null)
				ffpArray = new FileFramePair[1];
			else
				Array.Resize(ref ffpArray, ffpArray.Length + 1);
			ffpArray[ffpArray.Length - 1] = ffpNew;
		}
		/// <summary>
		/// Each true entry in the returned bool array selects that zero-based page, e.g. {true,
		/// false, true} yields frames 0 and 2 of FileName. The result is null when the function
		/// returns null or no entry is true.
		/// </summary>
		public FileFramePair[] SelectMatchingFrames(Func<String, bool[]> SelectFunction, string FileName)
		{
			bool[] bPageArray = SelectFunction(FileName);
			FileFramePair[] ffp = null;
			if (bPageArray != null)
				for (int i = 0; i < bPageArray.Length; i++)
					if (bPageArray[i])
						AddFrame(ref ffp, new FileFramePair(FileName, i));
			return ffp;
		}

		/// <summary>
		/// PageNum is not used here; any page of a pdf file counts as native.
		/// </summary>
		public virtual bool IsNativePDFPage(string fileName, int PageNum)
		{
			if(FileTypes.IsInType(fileName, new string[] { "pdf" }))
				return true;
			return false;
		}

		public virtual bool AppendFiles(string SourceFile, string DestFile)
		{
			return this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile);
		}

		public virtual bool ExportSelectedFiles(string[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals)
		{
			try
			{
				return this.CheckSourceDest(SourceFiles, DestFile);
			}
			catch (Exception e)
			{
				HandleErr(e);
				return false;
			}
		}
		public virtual bool ConvertFiles(string[] SourceFiles, string FileType)
		{
			try
			{
				return this.CheckSourceDest(SourceFiles, null);
			}
			catch(Exception e)
			{
				HandleErr(e);
				return false;
			}
		}
		/// <summary>
		/// The result holds one entry: null when the checks pass, otherwise a message. A failed
		/// check always reads "File not found", even for a type error, since the real exception has
		/// already gone to HandleErr.
		/// </summary>
		public virtual string[] SplitFile(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4, int FileSize = 1)
		{
			string[] r = new String[1];
			try
			{
				if (!this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile))
				{
					r[0] = "File not found";
					return r;
				}
			}
			catch (Exception e)
			{
				HandleErr(e);
				r[0] = e.Message;
				return r;
			}
			return r;
		}

		public virtual bool MergeFile(string[] SourceFiles, string DestFile, bool RemoveSource = true, bool MergeText = false)
		{
			try
			{
				return this.CheckSourceDest(SourceFiles, DestFile);
			}
			catch (Exception e)
			{
				HandleErr(e);
				return false;
			}
		}

		/// <summary>
		/// Passes MultiPageOutput as true, so the destination must be a multi-page type.
		/// </summary>
		public virtual bool InsertPages(string SourceFile, string DestFile, int InsertBeforePage)
		{
			return this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile, true);
		}

		public virtual bool ReplacePDFPage(string SourceFile, string DestFile, int InPageNumber, int OutPageNumber)
		{
			return true;
		}

		public virtual int GetPageCount(string SourceFile)
		{
			return 0;
		}

		public virtual bool SaveTiffPage(string SourceFile, string DestFile, int PageNumber, int NewDPIX = 0, int NewDPIY = 0, bool ConvertPages = false)
		{
			try
			{
				bool bGood = this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile);
				// Beyond the common checks, the source must be a pdf or an image and the
				// destination a tif.
				if (bGood)
					bGood = (FileTypes.IsInType(SourceFile, new string[] { "pdf" }) || FileTypes.IsInType(SourceFile, new string[] { "jpg,jp2,jpe,gif,png,bmp,tif,ico,wbmp,tla,pcd,pcx,tga,heif,heic,emf,raw,raf,dcm,cr2,nef,arw" })) && FileTypes.IsInType(DestFile, new string[] { "tif" });
				if (bGood)
					bGood = Directory.Exists(Files.GetFileFolder(DestFile));
				return bGood;
			}
			catch (Exception e)
			{
				HandleErr(e);
				return false;
			}
		}

		public virtual bool SavePDFPage(string SourceFile, string DestFile, int PageNumber)
		{
			try
			{
				bool bGood = this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile);				
				// Both files must be pdf.
				if (bGood)
					bGood = FileTypes.IsInType(SourceFile, new string[] { "pdf" }) && FileTypes.IsInType(DestFile, new string[] { "pdf" });
				return bGood;
			}
			catch (Exception e)
			{
				HandleErr(e);
				return false;
			}
		}
		public virtual bool SaveImageAs(string SourceFile, string DestFile, int PageNumber)
		{
			return this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile);
		}
		public virtual bool SavePagesAs(string SourceFile, string DestFile, int[] PageNumbers)
		{
			return this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile);
		}
		public virtual bool ConvertTiffFile(string SourceFile, string DestFile)
		{
			return this.CheckSourceDest(Strings.StringArray(SourceFile), DestFile);
		}
	}
}

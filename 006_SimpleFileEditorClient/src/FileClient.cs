using System;
using System.Text;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Security;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Data;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using SimpleRegister;
using Simple.ControlLibrary;
using Simple.FileFunctions;
using Simple.FileFunctions.Transfer;
using Simple.ImageControls;
using Simple.Settings;
using Simple.Workflow;
using Simple.Workflow.Engine;

namespace Simple.FileEditor.Client
{
    [ComVisible(true), ProgId("FileEditorClient"), Guid("5EF0BC10-1876-4EE9-97F9-7FAFCB701A08"), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(iFileClient))]
    public class FileClient : iFileClient
    {
        #region Variables

        private Simple.SharePoint.SimpleSharePoint _sharePoint;
        private bool _workflowReady;
        private HostDataTable _qbDocuments;
        private HostDataTable _qbLineItems;
        private int _qbDocumentNumber;

        SimpleRegister.RegObject reg = new RegObject();
        private bool _activated;
        private Dictionary<string, List<string>> FilesToExport = new Dictionary<string, List<string>>();
        private string _currentDocument = string.Empty;
        private int _currentDocumentPage = 1;
        private string _translationMessage = string.Empty;
        private Simple.ImageEdit.FileClient _fc;
        private string _cAsm = string.Empty;

        internal string _fileFlag = "";
        #region File Operations Members

        private string[] _lastFileList;
        private const int RecentWriteSeconds = 10; // files written within this many seconds are held back
        private const int SettleMilliseconds = 1500; // how long to wait before declaring them writable
        private readonly object _stillWritingLock = new object();
        private string[] _stillWritingFor; // the file list the cache below was computed for
        private HashSet<string> _stillWriting; // the confirmed still-being-written subset

        private bool _justSent;    // used to delay sending bursts of email

        #endregion

        #region Scan Process Members

        Assembly _asm;
        Type _tp;
        object _ssp;
        WebUploadResult _lastUpload;
        const string _keyScanError = "ScanError";
        const string _stopFileDefaullt = "STOPFILE.txt";
        private bool _scanStarted;
        private bool _scanISIS;
        private const string _msgSelect = "SELECT", _msgSettings = "SETTINGS",
        _msgBatch = "BATCH", _msgFile = "FILE", _msgInsert = "INSERT", _msgRescan = "RESCAN", _msgCancel = "CANCEL";

        #endregion

        #region License Members

        private bool AdvancedBarcodeEnabled;
        private bool ServerMode;
        private bool ProLicensed;
        private bool EmailLicensed;
        private bool SharePointLicensed;
        private bool IsisLicensed;

        #endregion

        #region Barcode Members

        private Simple.BarcodeEdit.BarcodeEditor _bcEdit;
        private Dictionary<int, string> bcValues;
        private int _bcCount;

        #endregion

        #region OCR Members

        private Simple.OCREdit.OCREditor _imgOCR;
        int _pidScan;
        private NamedPipeServerStream _pipeScanServer;
        private StreamWriter _pipeScanWriter;
        const string _keyLang = "OCRLanguage";

        #endregion

        #region Atalasoft Members

        private Simple.OCREdit.SimpleOCR _simpleOCR;

        #endregion

        #region Job Vars, Enums

        private bool _unattended;
        private Settings.UserSettings JobSettings;
        private bool _FREnabled;
        private bool _QuickBooksEnabled;
        private bool _CloudOCREnabled;
        private SecureString _UserSecPassword;

        private string _ImprintIndexValues;
        private string[] _CurrentFieldValues;

        private string _lastTableText = string.Empty;
        private string _lastRotateType = "";
        private string _lastOcrType = "";

        // Fields of a procedure the installed license doesn't include - see AuditJobFeatures.
        private string _unlicensedJobFeatures = string.Empty;

        private Dictionary<int, KeyValuePair<int, string>> _matchingTables = new Dictionary<int, KeyValuePair<int, string>>();
        private Dictionary<int, List<KeyValuePair<int, string>>> _tableFields = new Dictionary<int, List<KeyValuePair<int, string>>>();
        private string _ConfigFile = string.Empty;
        private string _errorMessage = string.Empty;
        private string _wizardStartFolder = string.Empty;

        private string _OCRLanguage = "English";
        private string _UserName = string.Empty;
        #endregion
        #endregion

        #region Functions only used by the other DLLs

        public FileClient()
        {
            WpfHost.Initialize();
        }

        /// <summary>Shown when the installed license doesn't include SharePoint upload - a job that enables it is still allowed to load, but the upload itself is blocked here.</summary>
        private static string SharePointNotLicensedMessage
        {
            get { return "SharePoint upload is not included in this installation's " + Reg32.GetOEMName("JalnoNix") + " license. Contact your reseller to add the SharePoint feature."; }
        }

        public void SharePointConnect(string url, bool debugLogEnabled, string debugLogFile, bool serverMode)
        {
            // Without the licence nothing connects, and the message is logged.
            if (!SharePointLicensed) { Diag.Error(SharePointNotLicensedMessage); return; }
            if (_sharePoint == null)
            {
                _sharePoint = new Simple.SharePoint.SimpleSharePoint();
                _sharePoint.DebugMode = debugLogEnabled;
                _sharePoint.DebugLog = debugLogFile;
                _sharePoint.ServerMode = serverMode;
                if (JobSettings != null && JobSettings.ConfigFile.Job.Advanced.SharePointAppOnly)
                {
                    var ad = JobSettings.ConfigFile.Job.Advanced;
                    _sharePoint.ClientId = ad.SharePointClientId;
                    _sharePoint.TenantId = ad.SharePointTenantId;
                    _sharePoint.ClientSecret = ad.SharePointClientSecretValue;
                }
                _sharePoint.Connect(url);
            }
            else { _sharePoint.DebugMode = debugLogEnabled; _sharePoint.DebugLog = debugLogFile; }
        }

        public void SharePointSetAppendMode(int appendMode)
        {
            if (_sharePoint != null) { _sharePoint.AppendMode = appendMode; }
        }

        public string SharePointUploadAndSetData(string srcFile, string destUrl, string fieldVals)
        {
            if (!SharePointLicensed) { return SharePointNotLicensedMessage; }
            if (_sharePoint == null) return "Not Connected to SharePoint";
            return _sharePoint.UploadAndSetData(srcFile, destUrl, fieldVals);
        }

        public void SharePointDisconnect()
        {
            _sharePoint = null;
        }

        public bool SharePointCredentialsExpired()
        {
            return Simple.SharePoint.SimpleSharePoint.CredentialsExpired;
        }

        /// <summary>
        /// Initializes the scripting runtime for this host, with the host's licensing and
        /// job editing wired up. Safe to call more than once - later calls are ignored.
        /// </summary>
        /// <param name="interactive">True when a user is present, false for scheduled/service runs.</param>
        public void WorkflowInitialize(bool interactive)
        {
            // Initialisation runs once per instance. The Interactive flag of the first call stays
            // in force.
            if (_workflowReady) { return; }
            WorkflowRuntime.Initialize(
                new WorkflowHostOptions
                {
                    Interactive = interactive,
                    VerifyLicense = () => ProLicensed,
                    VerifyQuickBooksFeature = () => QuickBooksEnabled,
                    EditCaptureJob = (jobPath, startFolder) =>
                    {
                        _wizardStartFolder = startFolder ?? string.Empty;
                        ShowWizard(jobPath ?? string.Empty, true);
                        // The wizard may have saved under another name. The caller gets the
                        // current ConfigFile, or null when no file exists there.
                        return File.Exists(ConfigFile) ? ConfigFile : null;
                    },
                    HostName = Reg32.GetOEMName("JalnoNix"),
                    EventLogSource = Reg32.GetOEMName("JalnoNix")
                });
            _workflowReady = true;
        }

        /// <summary>
        /// Runs one procedure (.sqb). Returns an empty string on success, otherwise the error.
        /// </summary>
        public string WorkflowRunJob(string jobPath, string parameters)
        {
            try
            {
                if (!_workflowReady) { WorkflowInitialize(false); }
                // A run that throws returns the exception message rather than raising it over COM.
                var result = WorkflowHost.RunJob(jobPath, ParseWorkflowParameters(parameters), null, null);
                if (result.Succeeded) { return string.Empty; }
                return result.Error == null ? "The procedure did not complete." : result.Error.Message;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Starts collecting the batch that the next QuickBooks export will send.
        /// </summary>
        /// <remarks>
        /// Documents become rows of the Documents table; line-item fields are split into rows
        /// of the LineItems table on both separators, so a script sees one row per item.
        /// </remarks>
        public void WorkflowBeginBatch()
        {
            _qbDocuments = new HostDataTable { Name = "Documents" };
            _qbLineItems = new HostDataTable { Name = "LineItems" };
            _qbDocumentNumber = 0;

            foreach (var column in WorkflowDocumentColumns()) { _qbDocuments.Columns.Add(column); }
        }

        public int WorkflowBatchCount()
        {
            return _qbDocuments == null ? 0 : _qbDocuments.Rows.Count;
        }

        /// <summary>
        /// Adds one document from the export to the batch, in field-list order.
        /// Line-item fields are split out into their own rows, linked by document key.
        /// </summary>
        public void WorkflowAddDocument(ref string[] fieldValues)
        {
            // Adding a document with no batch open starts one, so the column list is fixed from
            // the job at that moment.
            if (_qbDocuments == null) { WorkflowBeginBatch(); }
            var fields = JobSettings.ConfigFile.Job.Index.FieldList;
            // Keys count 1, 2, 3... per batch, as invariant-culture text. They link each document
            // to its line-item rows.
            var key = (++_qbDocumentNumber).ToString(CultureInfo.InvariantCulture);

            var row = new List<string> { key };
            for (var i = 0; i < fields.Count; i++)
            {
                // Missing or null values become empty strings, so every row has one cell per
                // non-line-item field.
                var value = fieldValues != null && i < fieldValues.Length ? fieldValues[i] ?? string.Empty : string.Empty;
                // Line-item fields get no column in Documents. Their value goes to LineItems
                // instead.
                if (fields[i].Type == FieldType.LineItem.ToString())
                {
                    WorkflowAddLineItems(key, fields[i].Name, value);
                    continue;
                }

                row.Add(value);
            }
            _qbDocuments.AddRow(row);
        }

        private List<string> WorkflowDocumentColumns()
        {
            var columns = new List<string> { "JalnoNixDocumentKey" };
            foreach (var field in JobSettings.ConfigFile.Job.Index.FieldList)
            {
                if (field.Type == FieldType.LineItem.ToString()) { continue; }
                columns.Add(field.Name);
            }
            return columns;
        }

        private void WorkflowAddLineItems(string documentKey, string fieldName, string tableValue)
        {
            if (string.IsNullOrWhiteSpace(tableValue)) { return; }

            var rowSep = JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator;
            var colSep = JobSettings.ConfigFile.Job.Ocr.OcrDictSeparator;
            // Rows default to "~" and columns to "|" when the job leaves them empty.
            if (string.IsNullOrEmpty(rowSep)) { rowSep = "~"; }
            if (string.IsNullOrEmpty(colSep)) { colSep = "|"; }

            var rows = tableValue.Split(new[] { rowSep }, System.StringSplitOptions.None);
            var cols = new List<string[]>();
            foreach (var row in rows)
            {
                if (string.IsNullOrWhiteSpace(row)) { continue; }
                cols.Add(row.Split(new[] { colSep }, System.StringSplitOptions.None));
            }
            if (cols.Count == 0) { return; }

            // LineItems columns are named from the first line-item field seen in the batch. Later
            // fields with more columns add cells with no column name.
            if (_qbLineItems.Columns.Count == 0)
            {
                _qbLineItems.Columns.Add("JalnoNixDocumentKey");
                _qbLineItems.Columns.Add("SourceField");
                foreach (var columnName in WorkflowLineItemColumnNames(cols[0])) { _qbLineItems.Columns.Add(columnName); }
            }

            // A recognisable header row becomes the column names and is not exported as data.
            var firstRow = WorkflowLooksLikeHeader(cols[0]) ? 1 : 0;

            for (var r = firstRow; r < cols.Count; r++)
            {
                var row = new List<string> { documentKey, fieldName };
                row.AddRange(cols[r]);
                _qbLineItems.AddRow(row);
            }
        }

        /// <summary>
        /// Names the LineItems columns: recognised invoice line items get the standard names,
        /// otherwise a header row's own text or generic Column1, Column2... names.
        /// </summary>
        private static List<string> WorkflowLineItemColumnNames(string[] firstRow)
        {
            if (InvoiceCapture.LooksLikeLineItems(firstRow)) { return InvoiceCapture.ColumnNamesFor(firstRow); }

            var names = new List<string>();
            var headerRow = WorkflowLooksLikeHeader(firstRow);
            for (var i = 0; i < firstRow.Length; i++)
            {
                var candidate = headerRow ? (firstRow[i] ?? string.Empty).Trim() : string.Empty;
                // Blank header cells get generic names. For example, ["Qty","","Amount"] gives
                // Qty, Column2, Amount.
                names.Add(candidate.Length > 0 ? candidate : "Column" + (i + 1).ToString(CultureInfo.InvariantCulture));
            }
            return names;
        }

        /// <summary>
        /// A line-item field's first captured row is usually a header (Qty, Description, Rate,
        /// Amount) rather than an item. A header is told apart by having no blank values and
        /// no numbers anywhere.
        /// </summary>
        private static bool WorkflowLooksLikeHeader(string[] row)
        {
            if (row == null || row.Length == 0) { return false; }
            foreach (var value in row)
            {
                if (string.IsNullOrWhiteSpace(value)) { return false; }
                double ignored;
                // Any value that parses as a number in invariant culture marks the row as data.
                // For example, ["Qty","Description"] is a header and ["2","Widget"] is not.
                if (double.TryParse(value.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out ignored))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs a procedure against the batch collected since
        /// <see cref="WorkflowBeginBatch"/>. Returns an empty string on success.
        /// </summary>
        public string WorkflowRunBatch(string sqbPath)
        {
            try
            {
                if (!_workflowReady) { WorkflowInitialize(false); }

                var tables = new List<HostDataTable>();
                if (_qbDocuments != null) { tables.Add(_qbDocuments); }
                // An empty LineItems table is left out.
                if (_qbLineItems != null && _qbLineItems.Rows.Count > 0) { tables.Add(_qbLineItems); }

                var result = WorkflowHost.RunJob(sqbPath, null, null, tables);
                // The batch is cleared after every run, success or failure, so the next export
                // starts empty.
                _qbDocuments = null;
                _qbLineItems = null;
                _qbDocumentNumber = 0;

                if (result.Succeeded) { return string.Empty; }
                return result.Error == null ? "The QuickBooks procedure did not complete." : result.Error.Message;
            }
            catch (Exception ex)
            {
                _qbDocuments = null;
                _qbLineItems = null;
                _qbDocumentNumber = 0;
                return ex.Message;
            }
        }

        /// <summary>Shows the Scripting Procedures window.</summary>
        public void WorkflowShowProcedures()
        {
            if (!_workflowReady) { WorkflowInitialize(true); }
            WorkflowHost.ShowProcedureList(null, true);
        }

        /// <summary>
        /// Opens a procedure in the Scripting editor. <paramref name="jobPath"/> may be empty,
        /// which creates a new procedure. Returns true when a procedure was saved.
        /// </summary>
        public bool WorkflowEditProcedure(string jobPath)
        {
            if (!_workflowReady) { WorkflowInitialize(true); }
            return WorkflowHost.ShowProcedureEditor(jobPath, null);
        }

        /// <summary>
        /// Splits a "Token=Value|Token=Value" string into a dictionary.
        /// Values may contain spaces.
        /// </summary>
        private static Dictionary<string, string> ParseWorkflowParameters(string parameters)
        {
            // Names ignore case, and a later duplicate replaces an earlier one. For example,
            // "A=1|b=x y|a=2" gives A=2 and b="x y".
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(parameters)) { return result; }

            foreach (var pair in parameters.Split('|'))
            {
                if (string.IsNullOrWhiteSpace(pair)) { continue; }
                var equals = pair.IndexOf('=');
                // A pair with no "=" or with an empty name before it, such as "=x", is skipped.
                if (equals <= 0) { continue; }
                var name = pair.Substring(0, equals).Trim();
                if (name.Length == 0) { continue; }
                // The value keeps its spaces, and anything after a second "=" is part of the
                // value.
                result[name] = pair.Substring(equals + 1);
            }
            return result;
        }

        /// <summary>
        /// With hide set, an unregistered or negative licence never shows the dialog. Activation
        /// then succeeds only when the install is unregistered.
        /// </summary>
        public bool Activate(bool hide = false)
        {
            _unattended = hide;
            reg.ActiveProgram = SimpleRegister.SimpleProgram.Complete;
            reg.ProgramVersion = ApplicationInfo.Version.ToString();
            reg.CheckRegistration();
            var license = LicenseType.JalnoNix;
            var isActive = false;
            // A licence of 0 or less skips the activity check and counts as active here. The
            // branches below then decide.
            if (reg.CurrentLicense > 0)
            {
                isActive = reg.IsActive(ref license);
            }
            else { isActive = true; }
            if (hide && reg.CurrentLicense <= 0) { _activated = reg.CurrentLicense == LicenseType.Unregistered; return _activated; }
            if (reg.CurrentLicense < 0)
            {
                reg.Show(true);
                // After the dialog, a licence that is still negative ends activation.
                if (reg.CurrentLicense < 0) { _activated = false; return false; }
            }
            else if (reg.CurrentLicense == LicenseType.Unregistered)
            {
                reg.Show(true);
            }
            else if (!isActive)
            {
                reg.Show(true);
                license = LicenseType.JalnoNix;
                _activated = reg.IsActive(ref license);
                if (!_activated) return false;
            }

            try
            {
                license = LicenseType.AdvancedBarcode;
                AdvancedBarcodeEnabled = reg.IsActive(ref license);

                license = LicenseType.ServerSoftware;
                ServerMode = reg.IsActive(ref license);

                license = LicenseType.SimpleICR;
                ProLicensed = reg.IsActive(ref license);

                license = LicenseType.EmailExport;
                EmailLicensed = reg.IsActive(ref license);

                license = LicenseType.CloudOCR;
                _CloudOCREnabled = reg.IsActive(ref license);

                license = LicenseType.QuickBooks;
                _QuickBooksEnabled = reg.IsActive(ref license);

                license = LicenseType.SharePoint;
                //A Professional (ICR) license includes SharePoint upload - only a base license needs the SharePoint feature added to it.
                SharePointLicensed = ProLicensed || reg.IsActive(ref license);

                license = LicenseType.ISIS;
                //An unregistered (trial-eligible) install counts as able to use the ISIS driver.
                IsisLicensed = reg.IsActive(ref license) || reg.CurrentLicense == LicenseType.Unregistered;

                license = LicenseType.Editor;
                var editLicensed = reg.IsActive(ref license);

                license = LicenseType.FineReaderOCR;
                // The Editor licence also enables FineReader features.
                _FREnabled = editLicensed || reg.IsActive(ref license);

                ImageEdit.AtalasoftLicensing.Ensure();

                // Creating and disposing an image proves the imaging licence works. An exception
                // leaves the client inactivated.
                var testImage = new AtalaImage();
                testImage.Dispose();

                _activated = true;
            }
            catch (Exception)
            {
                _activated = false;
            }

            return _activated;
        }

        public int AddPages(int PageCount)
        {
            return (int)reg.AddPages(PageCount);
        }

        private Simple.ImageEdit.FileClient fc
        {
            get
            {
                if (_fc == null)
                {
                    _fc = new Simple.ImageEdit.FileClient();
                }
                // Extraction is switched off every time the client is handed out, not just when it
                // is created.
                _fc.DisableExtract = true;
                return _fc;
            }
        }

        public void New()
        {
            fc.New();
        }

        /// <summary>
        /// Queues a single file (e.g. a separately OCR'd .txt) to be merged into a single
        /// destination file. Files queued for the same destination are merged in the order
        /// they were added.
        /// </summary>
        public void AddExportFile(string SourceFile, string DestFile)
        {
            if (!_activated) { return; }
            // Each destination keeps its sources in the order they were added. Adding a source
            // already queued for it does nothing.
            if (!FilesToExport.ContainsKey(DestFile))
            {
                FilesToExport.Add(DestFile, new List<string> { SourceFile });
            }
            else if (!FilesToExport[DestFile].Contains(SourceFile))
            {
                FilesToExport[DestFile].Add(SourceFile);
            }
        }

        /// <summary>
        /// Exports all files queued with AddExportFile to their merged destination
        /// files and clears the queue.
        /// </summary>
        public void ExportQueuedFiles()
        {
            if (!_activated) { return; }
            try
            {
                ErrorMessage = string.Empty;
                foreach (var dest in FilesToExport.Keys)
                {
                    var srcList = FilesToExport[dest];
                    var srcArray = srcList.ToArray();
                    // Same-type files are merged. Mixed types go through export, which can convert
                    // them into the destination's type.
                    if (FileTypes.AllSameType(srcList))
                    {
                        if (!MergeFile(ref srcArray, dest)) { throw new Exception(fc.StatusMessage); }
                    }
                    else
                    {
                        ExportSelectedFiles(ref srcArray, dest, true, true);
                    }
                }
            }
            catch (Exception ex) { ErrorMessage = ex.Message; }
            finally { FilesToExport = new Dictionary<string, List<string>>(); }
        }

        public string FixPDF(string fileName, string fixedFileName)
        {
            if (!_activated) return string.Empty;
            return fc.FixPDF(fileName, fixedFileName);
        }

        public void MoveBadImages(string sourceFolder, string destFolder, string fileTypes, bool copy)
        {
            if (!_activated) return;
            if (JobSettings != null)
            {
                var pre = JobSettings.ConfigFile.Job.Index.PreIndexBatch;
            }
            var pcs = GetOCRProcess(sourceFolder, destFolder, false);
            if (pcs == null) return;
            if (copy) { pcs.Arguments = "-checkcopy " + pcs.Arguments; }
            else { pcs.Arguments = "-check " + pcs.Arguments; }
            pcs.Arguments = pcs.Arguments + " \"" + fileTypes + "\"";
            var p = System.Diagnostics.Process.Start(pcs);
            p.WaitForExit();
            System.Threading.Thread.Sleep(100);
        }

        public bool AppendFiles(string SourceFile, string DestFile)
        {
            if (!_activated) return false;
            return fc.AppendFiles(SourceFile, DestFile);
        }

        public bool AppendTextFiles(string SourceFile, string DestFile, bool NewLine = true)
        {
            if (!_activated) return false;
            try
            {
                if (JobSettings == null)
                {
                    TextFiles.AppendTextFiles(SourceFile, DestFile, null, NewLine);
                }
                else
                {
                    TextFiles.AppendTextFiles(SourceFile, DestFile, JobSettings.ConfigFile.Job.Log.LogEncoding, NewLine);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool ExportSelectedFiles(ref string[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals)
        {
            if (!_activated) { return false; }
            return fc.ExportSelectedFiles(SourceFiles, DestFile, Overwrite, RemoveOriginals);
        }

        public bool ExportFile(string SourceFile, string DestFile, bool Overwrite, bool RemoveOriginals)
        {
            if (!_activated) { return false; }
            var srcFiles = SourceFile.StringArray();
            return ExportSelectedFiles(ref srcFiles, DestFile, Overwrite, RemoveOriginals);
        }

        private bool ExportSelectedFrames(FileFramePair[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals)
        {
            if (!_activated) { return false; }
            return fc.ExportSelectedFrames(SourceFiles, DestFile, Overwrite, RemoveOriginals);
        }

        public bool ConvertTiffFile(string SourceFile, string DestFile)
        {
            if (!_activated) { return false; }
            return fc.ConvertTiffFile(SourceFile, DestFile);
        }

        public bool ConvertFiles(ref string[] SourceFiles, string FileType)
        {
            if (!_activated) { return false; }
            return fc.ConvertFiles(SourceFiles, FileType);
        }

        public string[] SplitFile(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4, int FileSize = 1)
        {
            if (!_activated) { return null; }
            var files = fc.SplitFile(SourceFile, DestFile, Separator, PageNumberLength, FileSize);
            // When nothing was split, the source is copied to DestFile so the caller still gets a
            // one-item list. An existing DestFile is not overwritten.
            if (files == null)
            {
                if (!File.Exists(DestFile)) { File.Copy(SourceFile, DestFile, true); }
                return new string[] { DestFile };
            }
            return files;
        }

        public bool SplitFileInTwo(string SourceFile, string DestFile, int PageNumber)
        {
            if (!_activated) { return false; }
            return fc.SplitFileInTwo(SourceFile, DestFile, PageNumber);
        }

        public bool MergeFile(ref string[] SourceFiles, string DestFile, bool RemoveSource = true)
        {
            if (!_activated) return false;
            var ret = fc.MergeFile(SourceFiles, DestFile, RemoveSource);
            // A failed merge is retried once after every source PDF is repaired in place.
            if (!ret)
            {
                foreach (var srcFile in SourceFiles) { this.FixPDF(srcFile, srcFile); }
                ret = fc.MergeFile(SourceFiles, DestFile, RemoveSource);
            }
            return ret;
        }

        public bool InsertPages(string SourceFile, string DestFile, int InsertBeforePage)
        {
            if (!_activated) return false;
            return fc.InsertPages(SourceFile, DestFile, InsertBeforePage);
        }

        public bool ReplacePage(string SourceFile, string DestFile, int InsertBeforePage, bool ReplacePage)
        {
            if (!_activated) return false;
            return fc.InsertPages(SourceFile, DestFile, InsertBeforePage, ReplacePage);
        }

        public bool DeletePage(string SourceFile, int page)
        {
            if (!_activated) return false;
            return fc.DeletePages(SourceFile, new int[] { page });
        }

        public bool DeletePages(string SourceFile, int[] pages)
        {
            if (!_activated) return false;
            return fc.DeletePages(SourceFile, pages);
        }

        public bool ReplacePDFPage(string SourceFile, string DestFile, int InPageNumber, int OutPageNumber)
        {
            if (!_activated) return false;
            return fc.ReplacePDFPage(SourceFile, DestFile, InPageNumber, OutPageNumber);
        }

        public int GetPageCount(string SourceFile)
        {
            if (!_activated) { return 0; }
            return fc.GetPageCount(SourceFile);
        }

        public int GetColorDepth(string SourceFile)
        {
            if (!_activated) { return 0; }
            return fc.GetColorDepth(SourceFile);
        }

        public int GetPageCount(FileStream fs, string fileName)
        {
            if (!_activated) { return 0; }
            return GetPageCount(fs);
        }

        private int GetPageCount(FileStream fs)
        {
            if (!_activated) { return 0; }
            return fc.GetPageCount(fs);
        }

        public string[] GetFileList(string FolderPath, string Mask = "*", bool SortByDate = false, bool SortByNumber = true)
        {
            // The test for "all files" is made before the mask is rewritten, from what the caller
            // passed.
            if (!_activated) { return null; }
            var bSearchAll = Mask == "*" || Mask.EndsWith(".*");
            Mask = Mask.Replace("|", "");
            // A bare extension list is turned into masks. For example, "tif,pdf" becomes
            // "*.tif;*.pdf".
            if (!Mask.Contains(".") && Mask.Contains(",")) { Mask = "*." + Mask.Replace(",", ";*."); }
            // A single bare extension such as "pdf" becomes "*.pdf".
            if (!Mask.StartsWith("*.") && !Mask.Contains(".")) { Mask = "*." + Mask; }
            if (Mask.Contains(",")) { Mask = Mask.Replace(",", ";"); }
            var masks = Mask.Split(';');
            List<string> fileList = null;
            if (SortByNumber)
            {
                // Digits are padded to 4 places for sorting, so "page2" sorts before "page10".
                // Runs longer than 4 digits are left as they are.
                fileList = Folders.GetFiles(FolderPath, masks).OrderBy(cfile => Regex.Replace(cfile, @"\d+",
                  match => match.Value.PadLeft(4, '0'))).ToList();
            }
            else { fileList = Folders.GetFiles(FolderPath, masks).ToList(); }

            // The current stop file is always added to the shared skip list, so it never appears
            // in a listing. A background copy adds to the list too, so it is locked.
            lock (FileTypes.SkipFiles)
            {
                if (!FileTypes.SkipFiles.Contains(StopFile.ToLower())) { FileTypes.SkipFiles.Add(StopFile.ToLower()); }
                foreach (var skipFile in FileTypes.SkipFiles)
                {
                    var fileToSkip = Path.Combine(FolderPath, skipFile);
                    fileList.RemoveAll(cFile => string.Equals(cFile, fileToSkip, StringComparison.OrdinalIgnoreCase));

                }
            }
            //Remove OCR files when we're looking for specific files
            if (bSearchAll && JobSettings != null)
            {
                var ocrFileType = JobSettings.ConfigFile.Job.Ocr.TextFileType.ToLower();
                if (!string.IsNullOrWhiteSpace(ocrFileType))
                {
                    // When every type is listed, OCR text sidecars are removed so they are not
                    // treated as documents.
                    fileList.RemoveAll(cFile => Path.GetExtension(cFile).TrimStart('.').ToLower() == ocrFileType.TrimStart('.'));
                }
            }
            if (SortByDate)
            {
                _lastFileList = fileList.OrderBy(d => new FileInfo(d).LastWriteTime).ToArray();
            }
            else if (!SortByNumber)
            {
                fileList.Sort();
                _lastFileList = fileList.ToArray();
            }
            else { _lastFileList = fileList.ToArray(); }
            // The listing is kept for CopyToFolder, which works from the last list fetched.
            return _lastFileList;
        }

        public void CopyToFolder(string DestFolder, bool Move = false, string SourceFolder = "", bool SaveText = true, bool SplitFiles = false)
        {
            if (!_activated) { return; }
            if (JobSettings == null) return;
            var stopFileName = StopFile;
            if (string.IsNullOrWhiteSpace(stopFileName)) { stopFileName = _stopFileDefaullt; }
            // The copy runs on a background task, so this method returns before any file is
            // copied. The stop-file name and the last listing are captured first so the task does
            // not read StopFile or a listing the host fetches later.
            var lastFileList = _lastFileList;
            Task.Run(() => {
                try
                {
                    // With a SourceFolder the copy works from its own new listing. Without one, the
                    // listing from the last GetFileList call is used.
                    var fileList = string.IsNullOrEmpty(SourceFolder) ? lastFileList : this.GetFileList(SourceFolder, "*", false, true);
                    if (fileList == null) { return; }
                    var fileBeingCopied = string.Empty;
                    var destFile = string.Empty;
                    var fileName = string.Empty;
                    lock (FileTypes.SkipFiles) { if (!FileTypes.SkipFiles.Contains(stopFileName.ToLower())) { FileTypes.SkipFiles.Add(stopFileName.ToLower()); } }
                    var batch = JobSettings.ConfigFile.Job.Batch;
                    var useSplitData = batch.SplitDataFile && !string.IsNullOrWhiteSpace(batch.DataSplitPath);
                    // A file the scanner is still writing must not be moved - the move would
                    // either fail or yank the file out from under the scan and corrupt it.
                    var stillWriting = FilesStillBeingWritten(fileList);
                    // Files are handled one by one. An error on one file is logged in its own
                    // catch and the rest of the list still goes.
                    foreach (var f in fileList)
                    {
                        try
                        { 
                            fileName = Path.GetFileName(f).ToLower();
                            // The skip list holds lower-case bare names, so the comparison uses
                            // the lower-cased name.
                            if (FileTypes.SkipFiles.Contains(fileName)) { continue; }
                            if (!File.Exists(f)) { continue; }
                            if (stillWriting.Contains(f))
                            {
                                Diag.Warn("File is still being written and is left for the next batch: " + f);
                                continue;
                            }
                            destFile = Path.Combine(DestFolder, Path.GetFileName(f));
                            // A data sidecar is exported with its own PDF, never moved or
                            // copied on its own.
                            if (useSplitData && IsSplitDataFile(f)) { continue; }
                            if (!FileTypes.IsInMask(f, SourceFolder, JobSettings.ConfigFile.Job.Advanced.FileTypes,System.IO.SearchOption.TopDirectoryOnly)) { continue; }
                            // Split a data file into one PDF per record before the ordinary export,
                            // so the ordinary path never sees the original file.
                            if (useSplitData && SplitDataFile(f, destFile, batch.DataSplitPath, !Move) > 0) { continue; }
                            var exportFile = true;
                            // The type list is a single comma-joined entry, passed as
                            // FileTypes.IsInType expects it.
                            if (SplitFiles && FileTypes.IsInType(f, new string[] { "tif,pdf" }))
                            {
                                // A split that returns no files leaves exportFile true, so the
                                // original is still exported whole.
                                var splitFiles = fc.SplitFile(f, destFile, Move, 1);
                                if (splitFiles != null)
                                {
                                    exportFile = false;
                                    if (SaveText) { foreach (var newFile in splitFiles) { CopyText(Move, newFile, f); } }
                                }
                                else { Diag.Error("Error splitting file " + fc.LastException.Message); }
                            }
                            if (exportFile)
                            {
                                if (Move) { Files.Move(f, destFile, true, false, false); }
                                else { File.Copy(f, destFile); }

                                if (SaveText) { CopyText(Move, destFile, f); }
                            }
                        }
                        catch (Exception ex) { Diag.Error("Error copying " + f + ": " + ex.Message, ex); }
                    }
                }
                catch (Exception ex) { Diag.Error(ex.Message, ex); }
                finally { Thread.Sleep(100); Files.Delete(Path.Combine(DestFolder, stopFileName), true, false, 2000); }
            });

        }

        /// <summary>
        /// Identifies files in a scan folder that are still being written.
        ///
        /// <para>A completed file is stable - its size and write time do not change - so a file
        /// is only treated as in-progress when its write time is recent. Recently-written files
        /// are then checked again after a pause; matching size + write time on both checks means
        /// the writer has finished and the file is safe to move.</para>
        ///
        /// <para>The same file list returns the cached answer.</para>
        /// </summary>
        /// <param name="files">The candidate file list, in export order.</param>
        /// <returns>The subset of <paramref name="files"/> still being written.</returns>
        private HashSet<string> FilesStillBeingWritten(string[] files)
        {
            // The lock keeps the cache fields and the sleeping check consistent when CopyToFolder
            // tasks overlap.
            lock (_stillWritingLock)
            {
                // The cache is matched by reference, not by content. GetFileList builds a new
                // array on every call, so a fresh listing always gets a fresh check.
                if (files == _stillWritingFor && _stillWriting != null) { return _stillWriting; }

                var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var recentlyWritten = new Dictionary<string, FileInfo>(StringComparer.OrdinalIgnoreCase);
                // A file last written more than RecentWriteSeconds (10) ago counts as finished and
                // is never re-checked. This keeps the SettleMilliseconds pause to one per call,
                // and only when something is recent.
                var cutoff = DateTime.UtcNow.AddSeconds(-RecentWriteSeconds);

                foreach (var f in files)
                {
                    try
                    {
                        var info = new FileInfo(f);
                        if (!info.Exists) { continue; }
                        // Stable files are excluded; only recently written files are watched.
                        if (info.LastWriteTimeUtc > cutoff) { recentlyWritten[f] = info; }
                    }
                    catch (Exception) { }
                }

                if (recentlyWritten.Count > 0)
                {
                    // One shared pause covers every recent file. The cost is 1500 ms per call, not
                    // per file.
                    Thread.Sleep(SettleMilliseconds);
                    foreach (var pair in recentlyWritten)
                    {
                        try
                        {
                            var again = new FileInfo(pair.Key);
                            // A file that vanished during the pause is not reported as still being
                            // written.
                            if (!again.Exists) { continue; }
                            // A change in either size or write time between the two looks means
                            // the writer is still active.
                            if (again.Length != pair.Value.Length || again.LastWriteTimeUtc != pair.Value.LastWriteTimeUtc)
                            {
                                result.Add(pair.Key);
                            }
                        }
                        catch (Exception) { result.Add(pair.Key); }
                    }
                }

                _stillWritingFor = files;
                _stillWriting = result;
                return result;
            }
        }

        private void CopyText(bool Move, string dest, string f)
        {
            var srcText = FileTypes.SetType(f, JobSettings.ConfigFile.Job.Ocr.TextFileType);
            var destText = FileTypes.SetType(dest, JobSettings.ConfigFile.Job.Ocr.TextFileType);
            if (File.Exists(srcText) && !File.Exists(destText))
            {
                if (Move) { File.Move(srcText, destText); }
                else { File.Copy(srcText, destText); }
            }
            else if (FileTypes.IsPDF(f)) { GetPDFText(dest, destText, true); }
        }

        public bool SaveTiffPage(string SourceFile, string DestFile, int PageNumber, int NewDPIX = 0, int NewDPIY = 0, bool ConvertPages = false)
        {
            if (!_activated) { return false; }
            return fc.SaveTiffPage(SourceFile, DestFile, PageNumber, NewDPIX, NewDPIY, ConvertPages);
        }

        public bool SplitPDFToTiff(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4)
        {
            if (!_activated) { return false; }
            var files = fc.SplitFile(SourceFile, DestFile.SetType("pdf"), Separator, PageNumberLength);
            return fc.ConvertFiles(files, "tif");
        }

        public bool SavePDFPage(string SourceFile, string DestFile, int PageNumber)
        {
            if (!_activated) { return false; }
            return fc.SavePDFPage(SourceFile, DestFile, PageNumber);
        }

        public bool SaveImageAs(string SourceFile, string DestFile, int PageNumber)
        {
            if (!_activated) { return false; }
            return fc.SaveImageAs(SourceFile, DestFile, PageNumber);
        }

        public bool SavePagesAs(string SourceFile, string DestFile, int[] PageNumbers)
        {
            if (!_activated) { return false; }
            return fc.SavePagesAs(SourceFile, DestFile, PageNumbers);
        }

        public string TempFile(string FileExtension)
        {
            if (!_activated) { return string.Empty; }
            return Files.TempFileExt(FileExtension, "Simple Software");
        }

        public string TempFolder()
        {
            return Folders.TempFolderPath( "Simple Software");
        }

        public string GetMD5HashFromFile(string filePath)
        {
            return Files.GetMD5HashFromFile(filePath);
        }

        public bool IsNativePDFPage(string FileName, int PageNum)
        {
            if (!_activated) { return false; }
            return fc.IsNativePDFPage(FileName, PageNum);
        }

        public void PrintPDF(string FileName, bool showDialog = false)
        {
            if (!_activated) return;
            fc.PrintPDF(FileName, showDialog);
        }

        public void SetPDFDisplayOutline(bool Show, string Filename)
        {
            if (!_activated) { return; }
            if (JobSettings != null)
            {
                if (!JobSettings.ConfigFile.Job.Index.BookmarkPdfDisplay) { return; }
            }
            fc.SetPDFDisplayOutline(Show, Filename);
        }

        public void EmailFiles(ref string[] SourceFiles, string EmailAddress = "", string Subject = "", string Body = "", bool UseSMTP = false, string CC = "", string BCC = "")
        {
            if (!_activated) { return; }
            var license = LicenseType.EmailExport;
            if (!reg.IsActive(ref license))
            {
                fc.ProcLog.Append("Email is not licensed. Email will not be sent.", "", DiagLevel.Debug);
                return;
            }

            if (UseSMTP)
            {
                var batch = JobSettings.ConfigFile.Job.Batch;
                // Nothing is sent when the job has e-mail sending turned off, even though UseSMTP
                // was asked for.
                if (!batch.EmailSend) { return; }

                // Add a delay between burst of emails
                if (_justSent) { System.Threading.Thread.Sleep(1000); }
                // The flag flips on every SMTP send, so every second send waits 1 s first.
                this._justSent = !_justSent;

                var myMail = new SmtpClient();
                myMail.User = batch.EffectiveEmailUser;
                myMail.smtpHost = batch.EmailServer;
                if (batch.EmailAuthType == Simple.ControlLibrary.EML.EmailAuthenticationType.OAuth)
                {
                    myMail.AuthType = Simple.ControlLibrary.EML.EmailAuthenticationType.OAuth;
                    myMail.TokenProvider = Simple.ControlLibrary.OAuth.EmailOAuthService.CreateTokenProvider(batch.EmailOAuthProvider, batch.EmailOAuthTokenValue);
                }
                else { myMail.Pwd = batch.EmailPasswordValue; }
                // The body is sent as HTML when it contains any '<'.
                myMail.SendEmail(batch.EffectiveEmailUser, EmailAddress, CC, BCC, Subject, Body, Body.Contains('<'), SourceFiles);
                // The provider may have refreshed the token while acquiring the send token - persist it.
                if (myMail.TokenProvider != null && !string.IsNullOrEmpty(myMail.TokenProvider.UpdatedTokenBlob))
                {
                    // A refreshed token is written back to the job settings in memory only. It is
                    // not saved to file here.
                    batch.EmailOAuthTokenValue = myMail.TokenProvider.UpdatedTokenBlob;
                }
            }
            else
            {
                Simple.FileFunctions.MAPIMail.EmailFies(SourceFiles, EmailAddress, Subject, Body);
            }
        }

        public void SetJpegQuality(int NewValue, int BWCompType, int ColorCompType)
        {
            if (!_activated) { return; }
            fc.SetJpegQuality(NewValue, BWCompType, ColorCompType);
        }

        public void SetPDFResolution(int xres, int yres)
        {
            if (!_activated) { return; }
            fc.SetPDFResolution(xres, yres);
        }

        public void SetColorConvertOption(int ColorConvertSetting)
        {
            if (!_activated) { return; }
            fc.SetColorConvertOption(ColorConvertSetting);
            if (JobSettings != null) { fc.AutoBinarize = JobSettings.ConfigFile.Job.Batch.AutoBinarize; }
        }

        public string ReplaceTags(string value, string fileName)
        {
            if (!_activated) { return string.Empty; }
            fc.SetTagFlag(JobSettings.AllFixedStrings);
            return fc.ReplaceTags(value, fileName);
        }

        public string GetFixedCheck(string template, ref string[] fieldValues) {
            if (!_activated) { return string.Empty; }
            // %XML and %JSON templates read from the first field value only.
            if (template.ToUpper().StartsWith("%XML")) { return GetXMLValue(fieldValues[0], template); }
            if (template.ToUpper().StartsWith("%COMPARE")) { return GetFieldComparison(template, ref fieldValues).ToString("0.00"); }
            if (template.ToUpper().StartsWith("%JSON")) { return Simple.ControlLibrary.JSON.GetValue(fieldValues[0], template); }
            return Simple.FileFunctions.Strings.GetFixedCheck(template, fieldValues);
        }

        public double GetFieldComparison(string template, ref string[] fieldValues)
        {
            try
            {
                template = template.ToLower();
                var field1Str = template.StringBetween("%FIELD", "%", true, 0, true, 0);
                var field2Str = template.StringBetween("%FIELD", "%", false, 0, true, template.IndexOf(field1Str) + field1Str.Length);
                field1Str = field1Str.Replace("%field", "").Replace("%", "");
                // Field numbers in the template are 1-based.
                var field1 = fieldValues[Convert.ToInt32(field1Str) - 1];
                var field2 = fieldValues[Convert.ToInt32(field2Str) - 1];
                return field1.LevenshteinPercent(field2);
            }
            catch (Exception ex) { }
            // Any failure to parse or compare returns 100.
            return 100;
        }
        public double GetTextComparison(string s, string t)
        {
            return s.LevenshteinPercent(t);
        }

        private string GetXMLValue(string xmlFile, string xmlPath)
        {
            if (!_activated) { return string.Empty; }
            try
            {
                var doc = new XmlDocument();
                if (xmlPath.StartsWith("%xml", StringComparison.OrdinalIgnoreCase)) { xmlPath = xmlPath.Replace("%XML", "").Replace("%", ""); }
                if (Files.IsFullPath(xmlFile))
                {
                    if (!FileTypes.IsInType(xmlFile, new string[] { "xml" })) { xmlFile = FileTypes.SetType(xmlFile, "xml"); }
                    if (File.Exists(xmlFile)) { doc.Load(xmlFile); }
                    else { return string.Empty; }
                }
                else { doc.LoadXml(xmlFile); }
                return doc.SelectSingleNode(xmlPath).InnerText;
            }
            catch (Exception ex) { Diag.Warn("Could not read " + xmlPath + " from the XML: " + ex.Message); return string.Empty; }
        }

        public string IsAnyDate(string value)
        {
            // Anything shorter than 6 characters is never treated as a date.
            if (string.IsNullOrWhiteSpace(value) || value.Length < 6) { return string.Empty; }
            // Values shaped like account or social-security numbers are rejected before date
            // parsing.
            if (Simple.OCREdit.OCRMatch.SearchTemplate(value, "###,#|####-#####|##-######|###-##-####").Length > 0) { return string.Empty; }
            value = Simple.OCREdit.OCRMatch.NormalDate(value);
            double dummy;
            if (DateTime.TryParse(value, out DateTime d))
            {
                // A value that also parses as a plain number is not treated as a date.
                if (double.TryParse(value, out dummy)) { return string.Empty; }
                // Years more than 100 past the current year are rejected.
                if (d.Year <= DateTime.Now.Year + 100) { return value; }
                return string.Empty;
            }
            // The value is padded with spaces so the date pattern can match at the very start and
            // end.
            var dateMatch = MatchRegEx(Simple.OCREdit.OCRMatch.ReplaceDefaultTemplates("%DATE%"), " " + value + " ");
            if (!string.IsNullOrEmpty(dateMatch) && dateMatch.Length == value.Length && !double.TryParse(dateMatch, out dummy))
            {
                if (dateMatch.Length == 7 && Char.IsDigit(dateMatch[0]) && Char.IsDigit(dateMatch[1]) && Char.IsDigit(dateMatch[5]) && Char.IsDigit(dateMatch[6]))
                {
                    // A 7-character match with digits at both ends gets dashes. For example,
                    // "12MAR24" becomes "12-MAR-24".
                    dateMatch = dateMatch.Substring(0, 2) + "-" + dateMatch.Substring(2, 3) + "-" + dateMatch.Substring(5, 2);
                }
                return dateMatch;
            }
            return string.Empty;

        }

        public string MatchRegEx(string Expression, string TextToSearch, bool Reverse = false, string ResultsSeparator = "")
        {
            return Expression.MatchRegEx(TextToSearch, Reverse, ResultsSeparator);
        }

        public string ReplaceRegEx(string FindExpression, string ReplaceExpresion, string TextToSearch, bool IgnoreCase = true)
        {
            return TextToSearch.Replace(FindExpression, ReplaceExpresion, IgnoreCase);
        }

        /// <summary>
        /// Shows a WPF window modelessly and pumps window messages until it is hidden or closed,
        /// so the call only returns once the user is done with it. The owner is set before Show.
        /// </summary>
        private void ShowBlockingModeless(System.Windows.Window window)
        {
            if (ParentHwnd != 0)
            {
                new System.Windows.Interop.WindowInteropHelper(window) { Owner = new IntPtr(ParentHwnd) };
            }
            // PushFrame runs a nested message loop. The call blocks here while the host's windows
            // keep painting and responding. The loop ends when the frame's Continue is set to
            // false.
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.DependencyPropertyChangedEventHandler visHandler = (s, e) =>
            {
                // Hiding the window counts as done, as well as closing it. The dialogs below read
                // their results after this returns and only then call Close.
                if (!window.IsVisible) { frame.Continue = false; }
            };
            EventHandler closedHandler = (s, e) => { frame.Continue = false; };
            window.IsVisibleChanged += visHandler;
            window.Closed += closedHandler;
            try
            {
                window.Show();
                window.Activate();
                System.Windows.Threading.Dispatcher.PushFrame(frame);
            }
            finally
            {
                window.IsVisibleChanged -= visHandler;
                window.Closed -= closedHandler;
            }
        }

        /// <summary>
        /// Records the image file currently open in the host (and its 1-based page) so a
        /// shown dialog's preview panel can render it.
        /// </summary>
        public void SetCurrentDocument(string FileName, int PageNumber)
        {
            _currentDocument = FileName ?? string.Empty;
            _currentDocumentPage = PageNumber < 1 ? 1 : PageNumber;
        }

        /// <summary>
        /// The language documents are translated to, or empty when translation is not configured.
        /// </summary>
        public string LlmTranslateLanguage
        {
            get { return JobSettings == null ? string.Empty : (JobSettings.ConfigFile.Job.Ocr.LlmTranslateTo ?? string.Empty).Trim(); }
        }

        /// <summary>
        /// Whether a translated document is kept alongside the original one.
        /// </summary>
        public bool LlmKeepOriginalDocument
        {
            get { return JobSettings != null && JobSettings.ConfigFile.Job.Ocr.LlmKeepOriginal; }
        }

        /// <summary>The Templates folder, exposed so a host can scope a file picker to it.</summary>
        public string ExportTemplateFolder
        {
            get { return Folders.GetTemplateFolder(); }
        }

        /// <summary>
        /// Applies the destination folder's own permissions to the named file.
        /// </summary>
        public bool InheritFolderPermissions(string FilePath)
        {
            return Files.ResetToFolderPermissions(FilePath);
        }

        /// <summary>
        /// Exports a set of files to one file - optionally converted to PDF/A when
        /// <paramref name="PdfA"/> is true and the destination is a PDF - leaving the source
        /// files where they are.
        ///
        /// <para>Returns an empty string on success, the failure message otherwise. Files that
        /// cannot be found are skipped.</para>
        /// </summary>
        public string ExportToSingleFile(string FileList, string DestFile, bool PdfA)
        {
            if (!_activated) { return "Not activated"; }

            var combined = string.Empty;
            var converted = string.Empty;
            try
            {
                var files = new List<string>();
                // The list is separated by "|". Blank entries and missing files are dropped
                // without error.
                foreach (var candidate in (FileList ?? string.Empty).Split('|'))
                {
                    if (string.IsNullOrWhiteSpace(candidate)) { continue; }
                    if (!File.Exists(candidate)) { continue; }
                    // A results grid can list the same file twice; combining a page twice is never what is wanted.
                    if (files.Contains(candidate, StringComparer.OrdinalIgnoreCase)) { continue; }
                    files.Add(candidate);
                }
                if (files.Count == 0) { return "None of the selected files could be found."; }

                combined = Files.TempFileExt(FileTypes.GetFileExtension(DestFile), "Simple Software");
                // The name is reserved and then cleared, so the export writes a new file.
                Files.Delete(combined, true, false, 2000);
                fc.LastException = null;

                // LastException was cleared first, so any error reported here comes from this
                // export.
                if (!fc.ExportSelectedFiles(files.ToArray(), combined, true, false) || !File.Exists(combined))
                {
                    return fc.LastException == null ? "The files could not be combined." : fc.LastException.Message;
                }
                if (fc.CancelCurrentOp) { return "Canceled"; }

                var output = combined;
                // Only a PDF destination is converted to PDF/A.
                if (PdfA && FileTypes.GetFileType(DestFile) == FileTypes.DocFileTypes.PDF)
                {
                    converted = Files.TempFileExt("pdf", "Simple Software");
                    Files.Delete(converted, true, false, 2000);
                    ImageEdit.PdfAConverter.Convert(combined, converted);
                    output = converted;
                }

                // Move the result into place last, so a failed export never leaves a half-written destination.
                Files.Move(output, DestFile, true, true, false);
                Diag.Info($"Exported {files.Count} file(s) to {DestFile}{(PdfA ? " as PDF/A" : string.Empty)}");
                return string.Empty;
            }
            catch (Exception ex)
            {
                Diag.Error("Export to Single File: " + Simple.FileFunctions.Strings.ExMessage(ex, " - "));
                return ex.Message;
            }
            finally
            {
                // Temp files are removed on every path. After a successful move the combined file
                // is already gone.
                if (!string.IsNullOrEmpty(combined)) { Files.Delete(combined, true, false, 2000); }
                if (!string.IsNullOrEmpty(converted)) { Files.Delete(converted, true, false, 2000); }
            }
        }

        /// <summary>
        /// Translates the text of an already-indexed source document and writes a PDF with the
        /// translation overlaid. Returns the full path of the translated file, or an empty string
        /// when translation could not be done. The reason is kept in
        /// <see cref="LastTranslationMessage"/> (also logged), so the host can tell the user.
        /// </summary>
        /// <param name="SourceFile">The source document just indexed.</param>
        public string TranslateDocument(string SourceFile)
        {
            _translationMessage = string.Empty;
            if (JobSettings == null || string.IsNullOrWhiteSpace(SourceFile) || !File.Exists(SourceFile)) { return string.Empty; }
            if (string.IsNullOrWhiteSpace(JobSettings.ConfigFile.Job.Ocr.LlmTranslateTo)) { return string.Empty; }

            try
            {
                var task = Simple.OCRLlm.LlmFieldExtractor.TranslateDocumentAsync(SourceFile, OCRLanguage, JobSettings, new Simple.ImageEdit.FileClient(), m => fc.ProcLog.Append(m, "LLM", DiagLevel.Debug));
                // The task is polled while messages are pumped, so the host's UI keeps running
                // during the LLM call.
                while (!task.IsCompleted)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(15);
                }
                var outcome = task.GetAwaiter().GetResult();
                if (outcome == null || string.IsNullOrWhiteSpace(outcome.GeometryJson))
                {
                    SetTranslationMessage("The document was not translated: no text with line positions was available for it.", SourceFile);
                    return string.Empty;
                }

                fc.ProcLog.Append("Translation tokens: prompt " + outcome.PromptTokens + ", completion " + outcome.CompletionTokens, "LLM", DiagLevel.Debug);

                // Keep the raw JSON as a sidecar too - handy for debugging a bad page.
                var geometryFile = Path.ChangeExtension(TranslatedFileName(SourceFile), ".json");
                try { File.WriteAllText(geometryFile, outcome.GeometryJson, System.Text.Encoding.UTF8); }
                catch (Exception exJson) { fc.ProcLog.Append("Could not write " + geometryFile + ": " + Simple.FileFunctions.Strings.ExMessage(exJson, " - "), "LLM", DiagLevel.Warn); }

                var translatedFile = TranslatedFileName(SourceFile);
                if (!ImageEdit.TranslatedPdfWriter.Write(SourceFile, translatedFile, outcome.GeometryJson, "Arial", m => fc.ProcLog.Append(m, "LLM", DiagLevel.Debug), outcome.SourceIsRightToLeft, out string problem))
                {
                    fc.ProcLog.Append("Translated document could not be written for " + SourceFile, "LLM", DiagLevel.Warn);
                    SetTranslationMessage(problem, SourceFile);
                    return string.Empty;
                }

                // Success can still carry a warning from the writer. A null warning clears the
                // message.
                SetTranslationMessage(problem, SourceFile); // null on success, otherwise what the writer reported
                return translatedFile;
            }
            catch (Exception ex)
            {
                var message = "TranslateDocument error: " + Simple.FileFunctions.Strings.ExMessage(ex, " - ");
                fc.ProcLog.Append(message, "LLM", DiagLevel.Error);
                SetTranslationMessage("The document could not be translated: " + Simple.FileFunctions.Strings.ExMessage(ex, " - "), SourceFile);
                return string.Empty;
            }
        }

        /// <summary>
        /// What the last TranslateDocument call reported - empty when there was nothing to report.
        /// The host reads this straight after calling TranslateDocument, since the call itself
        /// returns only a path.
        /// </summary>
        public string LastTranslationMessage
        {
            get { return _translationMessage; }
        }

        private void SetTranslationMessage(string reason, string sourceFile)
        {
            _translationMessage = reason ?? string.Empty;
            if (string.IsNullOrWhiteSpace(_translationMessage)) { return; }
            Diag.Warn(_translationMessage + " (" + Path.GetFileName(sourceFile) + ")");
        }

        /// <summary>
        /// One translated copy per source document and target language, alongside the original.
        /// </summary>
        private string TranslatedFileName(string sourceFile)
        {
            var language = (JobSettings.ConfigFile.Job.Ocr.LlmTranslateTo ?? string.Empty).Trim();
            // Characters a file name cannot hold are replaced. For example, "report.pdf" to
            // "Português/BR" gives "report_Português_BR.pdf".
            foreach (var invalid in Path.GetInvalidFileNameChars()) { language = language.Replace(invalid, '_'); }
            return Path.Combine(Path.GetDirectoryName(sourceFile), Path.GetFileNameWithoutExtension(sourceFile) + "_" + language + ".pdf");
        }

        public int GetAutofillMatch(string AutofillResults)
        {
            var box = new AutofillDialog();
            box.ResultString = AutofillResults;
            box.PreviewPage = _currentDocumentPage;
            box.DocumentFile = _currentDocument;

            ShowBlockingModeless(box);

            var selected = box.SelectedItem;
            box.Close();
            return selected;
        }

        public string GetAutofillCascade(string AutofillData, string KeyValue1, string KeyValue2)
        {
            var box = new AutofillDialog();
            box.CascadeMode = true;
            box.ResultString = AutofillData;
            box.Value1 = KeyValue1;
            box.Value2 = KeyValue2;
            box.PreviewPage = _currentDocumentPage;
            box.DocumentFile = _currentDocument;

            ShowBlockingModeless(box);

            var selected = box.GetSelection();
            box.Close();
            return selected;
        }

        public string ShowIndexDialog(string IndexData)
        {
            var box = new IndexDialog();
            box.ResultString = IndexData;
            box.ShowActivated = true;
            if (JobSettings != null)
            {
                box.ColDelimiter = JobSettings.ConfigFile.Job.Ocr.OcrDictSeparator;
                box.RowDelimiter = JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator;
            }
            box.PreviewPage = _currentDocumentPage;
            box.DocumentFile = _currentDocument;

            ShowBlockingModeless(box);

            var result = box.GetValues();
            box.Close();
            return result;
        }

        public string[] CustomAutofill(string keyValue1, string keyValue2, string keyValue3)
        {
            var retValue = new string[] { string.Empty };
            try
            {
                if (JobSettings == null) { return retValue; }
                var af = JobSettings.ConfigFile.Job.Autofill;
                var src = af.MatchSource.ReplaceDefaultSpecialFolders(ConfigFile);
                if (!src.ToLower().EndsWith(".dll") && !src.ToLower().StartsWith("http")) { return retValue; } //Not using DLLs for lookups - probably DB
                var nameSpace = "Simple.AI.SimpleAI";
                var className = "AILookup";
                var sp = false;
                var url = "";
                if (!src.ToLower().Contains("simple.ai"))
                {
                    if (src.ToLower().Contains("simple.sharepoint") || src.ToLower().StartsWith("http"))
                    {
                        sp = true;
                        nameSpace = "Simple.SharePoint.SimpleSharePoint";
                        className = "GetDocumentData";
                        if (src.ToLower().StartsWith("http")) { url = src; }
                        else { url = JobSettings.ConfigFile.Job.Advanced.SharepointUrl; }
                        src = "Simple.SharePoint.dll";
                    }
                    else
                    {
                        if (!af.MatchTable.Contains("|")) { return retValue; } //Using DLLS, but not right one
                        var libNameSpace = af.MatchTable.Split('|'); //Format is namespace.class | function
                        nameSpace = libNameSpace[0];
                        className = libNameSpace[1];
                    }
                }
                if (!src.IsFullPath()) { src = Path.Combine(ApplicationInfo.EXEFolder, src); } //Just need the DLL name if it is in the same folder
                // The library is loaded again only when its path changes, and the loaded type is
                // reused between lookups.
                if (_asm == null || _ssp == null || _cAsm != src)
                {
                    _asm = Assembly.LoadFile(src);
                    _tp = _asm.GetType(nameSpace);
                    _cAsm = src;
                    _ssp = null;
                }
                if (_tp != null)
                {
                    if (_ssp == null) { _ssp = _asm.CreateInstance(nameSpace); }
                    object result = null;
                    if (src.ToLower().Contains("simple.ai")) { _tp.GetProperty("APIKey").SetValue(_ssp, JobSettings.ConfigFile.Job.Advanced.AIAPIKey); }
                    object[] args = { keyValue1, keyValue2, keyValue3 };
                    if (sp)
                    {
                        if (!(bool)_tp.GetProperty("Connected").GetValue(_ssp)) { _tp.GetMethod("Connect").Invoke(_ssp, new object[] { url }); }
                        args = new object[] { af.MatchTable, af.DbKey1, keyValue1, af.DbKey2, keyValue2, af.DbKey3, keyValue3 };
                    }
                    var method = _tp.GetMethod(className);
                    if (method != null) { result = method.Invoke(_ssp, args); }
                    if (sp) //This returns an array of arrays, but we just need the fields that are of type Autofill
                    {
                        var spReturn = (string[])result;
                        // SharePoint returns names and values as two "|" lists. Only values whose
                        // names match this job's Autofill templates are kept, in the order of the
                        // names.
                        if (spReturn.Length == 2) //First set of values are the template, second set are the values - the lookup sets all autofill fields - need just the ones in this job
                        {
                            var values = new List<string>();
                            var names = spReturn[0].Split('|'); //The autofill template/field names
                            var vals = spReturn[1].Split('|'); //The values
                            for (var n = 0; n < names.Length; n++)
                            {
                                foreach (var field in JobSettings.ConfigFile.Job.Index.FieldList)
                                {
                                    if (field.Type == FieldType.Autofill.ToString() && field.Template == names[n]) //If the field is in this job
                                    {
                                        values.Add(vals[n]);
                                    }
                                }
                            }
                            result = values.ToArray();
                        }
                    }
                    if (result != null) { return (string[])result; }
                }
            }
            catch (Exception ex) { ErrorMessage = ex.Message; }
            // The result is never null, so a COM caller always gets an array.
            return retValue; //Always return an empty array instead of a null value.
        }

        public string RunExportJob(string JobFile, string IndexFile, 
            string ImageFolder, string OutputFile, string Delimiter,
            string FieldNames, string FieldTypes, string UniqueCheckFields,
            bool SingleFileXslt, bool Silent, bool UseBatchDefaults)
        {
            try
            {
                var job = new Simple.Export.SimpleExport();
                job.JobFile = JobFile;
                job.Settings.IndexFile = IndexFile;
                if (!string.IsNullOrEmpty(ImageFolder)) { job.Settings.ImageFolder = ImageFolder; }
                if (!string.IsNullOrEmpty(OutputFile)) { job.Settings.OutputFile = OutputFile; }
                if (!string.IsNullOrEmpty(Delimiter)) { job.Settings.Delimiter = Delimiter; }
                if (UseBatchDefaults)
                {
                    job.Settings.mAppendAutomatically = true;
                    job.Settings.mDuplicatesOverwrite = true;
                    job.Settings.mDuplicatesSaveBoth = false;
                    job.Settings.mRemoveProcessedIndexFiles = true;
                    job.Settings.mSourceFilesLeave = true;
                    job.Settings.mSilentMode = Silent;
                }
                if (!string.IsNullOrEmpty(job.Settings.XsltFile))
                {
                    if (SingleFileXslt)
                    {
                        job.Settings.XsltFile = job.Settings.XsltFile.Replace("Contentverse.xslt", "ContentverseSingle.xslt");
                    }
                    else if (job.Settings.XsltFile.IndexOf("ContentverseSingle.xslt", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        job.Settings.XsltFile = Path.Combine("%CONFIGFILEFOLDER%", "Contentverse.xslt");
                    }
                }
                if (!string.IsNullOrEmpty(UniqueCheckFields)) { job.SetVariable("UniqueCheckFields", UniqueCheckFields); }
                if (!string.IsNullOrEmpty(FieldNames)) { job.Settings.FieldNames = FieldNames; }
                if (!string.IsNullOrEmpty(FieldTypes)) { job.Settings.FieldTypes = FieldTypes; }
                if (!job.IsJobFileParsed)
                {
                    this.ErrorMessage = "Could not parse export configuration: " + JobFile;
                    return string.Empty;
                }
                job.RunJob();
                return job.Settings.OutputFile.ReplaceDefaultSpecialFolders(ConfigFile);
            }
            catch (Exception ex)
            {
                this.ErrorMessage = ex.Message;
                return string.Empty;
            }
        }
        public string BuildTransformReport(string XsltFile, string IndexFile, string ImageFolder, string Delimiter, int Encoding)
        {
            try
            {
                var report = new Simple.Export.SimpleReport();
                report.XsltPath = XsltFile;
                report.IndexPath = IndexFile;
                report.Delimiter = Delimiter;
                report.EncodingInt = Encoding;
                if (!string.IsNullOrEmpty(ImageFolder)) { report.ImagePath = ImageFolder; }
                report.ShowReport = false;
                report.ReportBuild();
                if (!string.IsNullOrEmpty(report.ReportPath) && File.Exists(report.ReportPath)) { return report.ReportPath; }
                return string.Empty;
            }
            catch (Exception ex)
            {
                this.ErrorMessage = ex.Message;
                return string.Empty;
            }
        }

        public string CustomExport(string ExportFilePath, ref string[] FieldValues) {
            try
            {
                if (JobSettings == null) { return null; }
                var job = JobSettings.ConfigFile.Job;
                var url = job.Advanced.SharepointUrl.ReplaceDefaultSpecialFolders(ConfigFile);
                if (!url.ToLower().Contains(".dll")) { return "Export setting must contain a path to a dll file."; }
                var urlSplit = url.Split('|');
                // The setting is "Library.dll|Namespace.Class|Function". The class defaults to
                // UploadClass and the function to "Upload".
                if (urlSplit.Length > 3) { return "Wrong number of parameters in export setting. Format is Path to Library.dll|Namespace.Class|Function"; }
                url = urlSplit[0];
                var nameSpace = urlSplit.Length > 1 ? urlSplit[1] : job.Advanced.UploadClass;
                var className = urlSplit.Length > 2 ? urlSplit[2] : "Upload";
                if (string.IsNullOrEmpty(nameSpace)) { return "No export class. Set the export to Path to Library.dll|Namespace.Class|Function."; }
                if (!url.IsFullPath()) { url = Path.Combine(ApplicationInfo.EXEFolder, url); } //Just need the DLL name if it is in the same folder
                var asm = Assembly.LoadFile(url);
                var tp = asm.GetType(nameSpace);
                if (tp != null)
                {
                    var ssp = asm.CreateInstance(nameSpace);
                    var method = tp.GetMethod(className);
                    if (method == null) { return "Method not found: " + nameSpace + "." + className; }
                    // A method with one parameter gets only the path. Any other count gets the
                    // path and the field values.
                    if (method.GetParameters().Length != 1) { method.Invoke(ssp, new object[] { ExportFilePath, FieldValues }); }
                    else { method.Invoke(ssp, new object[] { ExportFilePath }); }
                }
                else { return "Class not found: " + nameSpace; }
            }
            catch (Exception ex) { this.ErrorMessage = ex.Message; return ex.Message; }
            return string.Empty;
        }
        public string WebUpload(string ExportFilePath, string UploadUrl, ref string[] FieldNames, ref string[] FieldValues)
        {
            _lastUpload = null;
            try
            {
                var target = UploadUrl.ReplaceDefaultSpecialFolders(ConfigFile);

                var result = WebUploader.Upload(WebUploadFields.Build(ExportFilePath, target, FieldNames, FieldValues));
                _lastUpload = result;

                if (!result.Success) { this.ErrorMessage = result.ErrorMessage; return result.ErrorMessage; }
            }
            catch (Exception ex) { this.ErrorMessage = ex.Message; return ex.Message; }

            return string.Empty;
        }

        public string GetUploadValue(string Template)
        {
            if (_lastUpload == null || string.IsNullOrEmpty(Template)) { return string.Empty; }
            var name = Template.Trim();

            if (name.Equals("%SERVERRESPONSE%", StringComparison.OrdinalIgnoreCase)) { return _lastUpload.Response ?? string.Empty; }
            if (name.Equals("%HTTP_STATUS%", StringComparison.OrdinalIgnoreCase)) { return _lastUpload.StatusCode.ToString(); }
            if (name.StartsWith("%SERVERRESPONSE:", StringComparison.OrdinalIgnoreCase) && name.EndsWith("%", StringComparison.Ordinal))
            {
                // "%SERVERRESPONSE:Name%" returns the response value called Name.
                var header = name.Substring("%SERVERRESPONSE:".Length, name.Length - "%SERVERRESPONSE:".Length - 1);
                return _lastUpload.GetResponseValue(header);
            }
            return string.Empty;
        }
        public string WebDownload(string Url, string DestinationPath)
        {
            try
            {
                var error = WebUploader.Download(Url, DestinationPath);
                if (!string.IsNullOrEmpty(error)) { this.ErrorMessage = error; }
                return error;
            }
            catch (Exception ex) { this.ErrorMessage = ex.Message; return ex.Message; }
        }
        public string SetImageProperties(string FilePath, ref string[] FieldNames, ref string[] FieldValues, string KeywordsFallback)
        {
            try
            {
                var result = ImageEdit.ExifProperties.ApplyIndexFields(FilePath, FieldNames, FieldValues, KeywordsFallback);
                if (!string.IsNullOrEmpty(result)) { this.ErrorMessage = result; }
                return result;
            }
            catch (Exception ex) { this.ErrorMessage = ex.Message; return ex.Message; }
        }

        public string FormatDate(string Value, string Format)
        {
            try
            {
                if (string.IsNullOrEmpty(Value) || string.IsNullOrWhiteSpace(Format)) { return Value; }
                var isoDate = IsAnyDate(Value);
                if (string.IsNullOrEmpty(isoDate)) { return Value; }
                var netFormat = VbDateFormatToNet(Format);
                // The culture-aware parse comes first. Invariant culture and the exact target
                // format are fallbacks. If none parse, the value is returned unchanged.
                if (!DateTime.TryParse(isoDate, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime d)
                    && !DateTime.TryParse(isoDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                    && !DateTime.TryParseExact(isoDate, netFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                { return Value; }
                return d.ToString(netFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) { this.ErrorMessage = ex.Message; return Value; }
        }

        /// <summary>
        /// Maps a VB / Access / Excel date format string (yyyy, mm, dd, hh, nn, ss...) onto the
        /// equivalent .NET custom date format. Characters with no meaning are kept as literals.
        /// </summary>
        private static string VbDateFormatToNet(string format)
        {
            var net = new System.Text.StringBuilder();
            for (var i = 0; i < format.Length; i++)
            {
                var c = format[i];
                var j = i;
                // Repeated letters are counted case-insensitively. For example, "yyyy" is one
                // token of count 4.
                while (j < format.Length && char.ToLowerInvariant(format[j]) == char.ToLowerInvariant(c)) { j++; }
                var count = j - i;

                switch (char.ToLowerInvariant(c))
                {
                    case 'y':
                        // Any year run that is not exactly 2 becomes four digits, so "y" and "yyy"
                        // both give "yyyy".
                        net.Append(count == 2 ? "yy" : "yyyy"); // VB:  yy or yyyy
                        break;
                    case 'd':
                        net.Append(new string('d', Math.Min(count, 4))); // VB: d, dd, ddd, dddd  -  Mon, Monday
                        break;
                    case 'm':
                        // "mi" means minutes. Otherwise "m" is a month, since .NET uses "M" for
                        // months.
                        if (count == 1 && j < format.Length && char.ToLowerInvariant(format[j]) == 'i')
                        {
                            net.Append("mm");
                            j++; // "mi" means minutes; .NET uses "mm" for minutes
                        }
                        else { net.Append(new string('M', Math.Min(count, 4))); } // VB: m, mm, mmm, mmmm - Mar, March
                        break;
                    case 'n':
                        net.Append(new string('m', Math.Min(count, 2))); // VB: n, nn  -  minutes
                        break;
                    case 'h':
                        // h / hh, with an uppercase H for 24-hour time; h24 / hh24 also asks for 24-hour time.
                        if (j + 1 < format.Length && format[j] == '2' && format[j + 1] == '4') { net.Append("HH"); j += 2; }
                        else { net.Append(new string(char.IsUpper(c) ? 'H' : 'h', Math.Min(count, 2))); }
                        break;
                    case 's':
                        net.Append(new string('s', Math.Min(count, 2)));
                        break;
                    case 't':
                        net.Append(new string('t', Math.Min(count, 2))); // "t" (AM/PM one letter) or "tt" (AM/PM full)
                        break;
                    default:
                        // Every other character is escaped so .NET prints it literally. For
                        // example, "dd/mm/yyyy" gives "dd\/MM\/yyyy".
                        for (var k = 0; k < count; k++) { net.Append('\\'); net.Append(c); } // literal char
                        break;
                }
                // The loop skips past the run just handled, including any "i" or "24" it consumed.
                i = j - 1;
            }
            // A one-character format would be read as a .NET standard format specifier,
            // so it is marked as a custom one.
            if (net.Length == 1) { return "%" + net.ToString(); }
            return net.ToString();
        }

        /// <summary>Reads the current value of a named field from a fillable PDF form.</summary>
        public string GetPDFFormField(string FileName, string FieldName)
        {
            return fc.GetPDFFormField(FileName, FieldName);
        }

        /// <summary>Sets the values of named fields on a fillable PDF form in place.</summary>
        public string SetPDFFormField(string FileName, ref string[] FieldNames, ref string[] FieldValues)
        {
            return fc.SetPDFFormField(FileName, FieldNames, FieldValues);
        }

        /// <summary>The data file sitting beside a PDF, or an empty string.</summary>
        public string GetDataFile(string FileName)
        {
            if (!FileTypes.IsPDF(FileName)) { return string.Empty; }
            return DataSplit.FindDataFile(FileName);
        }

        /// <summary>True when FileName is a data file with a PDF of the same name beside it.</summary>
        public bool IsSplitDataFile(string FileName)
        {
            if (!DataSplit.IsDataFile(FileName)) { return false; }
            return File.Exists(FileName.SetType("pdf"));
        }

        /// <summary>
        /// The numbered name of a file in a series - page1.pdf, page1_0002.pdf... With
        /// <paramref name="skipFirst"/> the first file keeps its own name.
        /// </summary>
        private string NumberedFile(string filePath, int fileNumber, string separator, int numberLength, bool skipFirst)
        {
            // With skipFirst, file 1 keeps its plain name. Otherwise the number is padded. For
            // example, page1.pdf with number 2, "_" and length 4 gives page1_0002.pdf.
            if (fileNumber == 1 & skipFirst) { return filePath; }
            var dir = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileNameWithoutExtension(filePath) + separator + fileNumber.ToString().PadLeft(numberLength, '0') + "." + FileTypes.GetFileExtension(filePath);
            return string.IsNullOrEmpty(dir) ? fileName : Path.Combine(dir, fileName);
        }

        /// <summary>The first name in the series not already taken.</summary>
        private string UniqueNumberedFile(string filePath, bool skipFirst)
        {
            var separator = FileSeparator;
            var numberLength = FileNumberLength;
            var fileNumber = 1;
            if (skipFirst)
            {
                // With skipFirst the plain name is used when free. Otherwise numbering starts at
                // 2.
                if (!File.Exists(filePath)) { return filePath; }
                fileNumber = 2;
            }
            var candidate = NumberedFile(filePath, fileNumber, separator, numberLength, skipFirst);
            while (File.Exists(candidate))
            {
                fileNumber++;
                candidate = NumberedFile(filePath, fileNumber, separator, numberLength, skipFirst);
            }
            return candidate;
        }

        /// <summary>
        /// Splits the data file sitting beside <paramref name="SourceFile"/> into one PDF per
        /// record, each with its own data file.
        ///
        /// <para>Returns how many PDFs were made: 0 when the file has no data file or nothing
        /// in it matched <paramref name="RootPath"/> - the caller then exports it normally - and
        /// a negative number when the split failed.</para>
        ///
        /// <para>When <paramref name="KeepOriginals"/> is false the original PDF and data file are
        /// deleted once every piece has been written.</para>
        /// </summary>
        public int SplitDataFile(string SourceFile, string DestFile, string RootPath, bool KeepOriginals = true)
        {
            if (!_activated) { return 0; }
            try
            {
                if (string.IsNullOrWhiteSpace(RootPath) || !FileTypes.IsPDF(SourceFile)) { return 0; }
                var dataFile = DataSplit.FindDataFile(SourceFile);
                if (string.IsNullOrEmpty(dataFile)) { return 0; }

                var records = DataSplit.Split(dataFile, RootPath);
                if (records.Count == 0)
                {
                    ErrorMessage = "No records matched " + RootPath + " in " + dataFile;
                    Diag.Error(ErrorMessage);
                    return 0;
                }
                var ext = FileTypes.GetFileExtension(dataFile);
                var destPdf = DestFile.SetType("pdf");
                foreach (var record in records)
                {
                    // Each record gets the next free numbered name, so an existing file in the
                    // destination is never overwritten.
                    var piece = UniqueNumberedFile(destPdf, false);
                    File.Copy(SourceFile, piece);
                    File.WriteAllText(piece.SetType(ext), record, new System.Text.UTF8Encoding(false));
                }

                // The originals are deleted only after every piece is written. A failure part way
                // leaves them in place.
                if (!KeepOriginals)
                {
                    Files.Delete(SourceFile, true, false, 2000);
                    Files.Delete(dataFile, true, false, 2000);
                }
                return records.Count;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                Diag.Error(ex.Message, ex);
                return -1;
            }
        }
        public void ProcessFile(string FileName, bool despeckle, bool deskew, int rotate, bool blackborder, bool holepunch, bool autorotate, bool invert, bool recompress, bool resample, int resize)
        {
            // Auto-rotate needs FineReader OCR; without it only manual rotation is done here.
            if (!FREnabled) { autorotate = false; }
            fc.ProcessFile(FileName, despeckle, deskew, rotate, blackborder, holepunch, autorotate, invert, null, recompress, resample, resize);
            if (autorotate) { fc.AutoRotate(FileName); }
        }

        public void RotateEvenOdd(string SourceFile, bool EvenPages, bool OddPages, int Angle) {
            fc.RotateEvenOdd(SourceFile, EvenPages, OddPages, Angle);
        }

        public bool AutoRotatePage(string ImageFile, int page, bool eraseBlackBorders)
        {
            return Simple.OCREdit.SimpleOCR.AutoRotatePage(ImageFile, page, eraseBlackBorders);
        }

        public void DownloadEmails(string DestFile)
        {
            if (JobSettings == null) { return; }
            var license = LicenseType.EmailExport;
            if (!reg.IsActive(ref license))
            {
                fc.ProcLog.Append("Email is not licensed. Email will not be downloaded.", "", DiagLevel.Debug);
                return;
            }

            var batch = JobSettings.ConfigFile.Job.Batch;
            if (!batch.EmailBody && !batch.EmailHtml && !batch.EmailAttachments) { return; }

            // With OAuth no password is sent - the token provider supplies the credential.
            var oauth = batch.EmailAuthType == EML.EmailAuthenticationType.OAuth;
            // With OAuth the password argument is empty.
            var imapClient = new IMAPClient(batch.EmailServer, batch.EffectiveEmailUser, oauth ? string.Empty : batch.EmailPassword, HtmlToPDF);
            if (oauth)
            {
                imapClient.AuthType = EML.EmailAuthenticationType.OAuth;
                imapClient.TokenProvider = Simple.ControlLibrary.OAuth.EmailOAuthService.CreateTokenProvider(batch.EmailOAuthProvider, batch.EmailOAuthTokenValue);
            }
            // The time is taken before downloading, so messages that arrive during the download
            // fall after the saved time and are picked up next run.
            var currentTime = DateTime.Now;
            // Folders are separated by "|", and every folder is downloaded into the same
            // destination.
            var folders = batch.EmailFolder.Split('|');
            foreach (var folder in folders)
            {
                imapClient.DownloadMessages(DestFile, batch.EmailUnread, batch.EmailBody, batch.EmailAttachments, batch.EmailDelete, batch.EmailHeaders, batch.EmailHtml, batch.MaxFiles, folder, batch.EmailTime);
            }
            // The provider may have refreshed the token during the IMAP exchange - persist it.
            if (oauth && imapClient.TokenProvider != null && !string.IsNullOrEmpty(imapClient.TokenProvider.UpdatedTokenBlob))
            {
                batch.EmailOAuthTokenValue = imapClient.TokenProvider.UpdatedTokenBlob;
            }

            if (batch.EmailSaveTime)
            {
                batch.EmailTime = currentTime.ToString("yyyy-MM-dd HH:mm:ss");
                // The saved time goes into the job file itself, not just into memory.
                JobSettings.SaveConfigFile(JobSettings.ConfigFilePath, false);
            }
        }

        private void HtmlToPDF(string source, string dest)
        {
            fc.ConvertFilesToPDF(new string[] { source,  }, false);
            Files.Move(source.SetType("pdf"), dest, true, true, false);
        }

        public bool IsBlankPage(string FileName, float percent = -1)
        {
            // A negative percent means the job's blank threshold is used. With no threshold above
            // 0 the page is never blank.
            if (percent < 0 && JobSettings != null && JobSettings.ConfigFile.Job.Batch.BlankThreshold > 0.00M)
            {
                percent = (float)JobSettings.ConfigFile.Job.Batch.BlankThreshold;
            }
            return percent > 0 && simpleOCR.IsBlankPage(new AtalaImage(FileName, 0, null), (decimal)percent);
        }

        public string GetTextPage(string FileName, int PageNumber)
        {
            var ps = ((char)12).ToString();
            if (JobSettings != null) { ps = JobSettings.ConfigFile.Job.Advanced.PageBreak.ReplaceAscii(); }
            var textFile = FileName.GetTextFile();
            // A page number with a page-break character in something that is not a valid file name
            // means the argument is the text itself.
            if (PageNumber > 0 && FileName.Contains(ps) && !FileName.IsValidFilename())
            {
                return FileName.GetTextPage(PageNumber, ps);
            }
            if (!string.IsNullOrEmpty(textFile))
            {
                return File.ReadAllText(textFile).GetTextPage(PageNumber, ps);
            }
            else if(FileTypes.IsPDF(FileName)) { return fc.GetPDFText(FileName, "", true, false, ps, PageNumber); }
            else if (PageNumber <= 1) { return FileName; }
            return string.Empty;
        }

        public string ConvertFilesToPDF(ref string[] files, bool delete)
        {
            try
            {
                fc.ConvertFilesToPDF(files, delete);
                return string.Empty;
            }
            catch (Exception ex) { return ex.Message; }
        }

        public void SetFileFlag(string filename)
        {
            if (string.IsNullOrEmpty(_fileFlag))
            {
                if (JobSettings != null)
                {
                    _fileFlag = JobSettings.ConfigFile.Job.Batch.StopFile;
                }
                else { _fileFlag = _stopFileDefaullt; }
                if (!string.IsNullOrWhiteSpace(filename)) { _fileFlag = Path.Combine(Path.GetDirectoryName(filename), _fileFlag); }
            }
        }

        internal string StopFile
        {
            get
            {
                if (JobSettings != null) { return JobSettings.ConfigFile.Job.Batch.StopFile; }
                return _stopFileDefaullt;
            }
        }

        public bool ScanISIS {
            get { return _scanISIS; }
            set { _scanISIS = value; }
        }
        /// <summary>
        /// Starts a batch scan into the given file.
        /// </summary>
        public void ScanBatch(string filename)
        {
            if (!_activated) { return; }
            try
            {
                ScanStart(filename);
            }
            catch (Exception ex) { ErrorMessage = ex.Message; }
        }
        /// <summary>
        /// Scans a single document into the given file.
        /// </summary>
        /// <param name="count">1 to scan a single page.</param>
        public void ScanFile(string filename, int count = 0)
        {
            if (!_activated) { return; }
            ScanStart(filename, false, false, true, count == 1);
        }
        public void ScanInsert(string filename, int pagenum, bool singlepage)
        {
            ScanStart(filename, false, false, false, singlepage, true, false, pagenum);
        }
        public void ReScan(string filename, int pagenum, bool singlepage)
        {
            ScanStart(filename, false, false, false, singlepage, false, true, pagenum);
        }
        public bool ScanDone()
        {
            // ScanDone is true only after a scan was started. The flag file must be gone and the
            // scanner process must have ended.
            if (!_scanStarted || string.IsNullOrWhiteSpace(_fileFlag)) { return false; }

            var isDone = !File.Exists(_fileFlag) && !ProcessExists(_pidScan);
            // After the scan, any error the scanner stored is picked up. The current ErrorMessage
            // is the default when none was stored.
            if (isDone) { ErrorMessage = Reg32.GetVBSetting(_keyScanError, "", ErrorMessage); }
            return isDone;
        }
        public void ScanSelect()
        {
            ScanStart(string.Empty, true);
        }
        public void ScanShowSettings() {
            // With an ISIS driver the settings can be saved into the job file: wait for the
            // settings process to end and reload the job file when it was changed.
            var monitor = File.Exists(ConfigFile) && _scanISIS;
            var before = DateTime.Now;
            if (monitor) { before = new FileInfo(ConfigFile).LastWriteTime; }
            ScanStart(string.Empty, false, true);
            // The wait happens only when a scanner process was actually started and the job file
            // was being watched.
            if (_pidScan != 0 & monitor)
            {
                // This waits for the settings process to exit, polling every 100 ms.
                while (ProcessExists(_pidScan)) { Thread.Sleep(100); }
                if (new FileInfo(ConfigFile).LastWriteTime > before) { JobSettings.OpenConfigFile(ConfigFile); }
            }
        }
        public void ScanStop()
        {
            if (ProcessExists(_pidScan)) { ProcessKill(_pidScan); }
        }

        /// <summary>
        /// This builds the flags for ScanProcess.exe. For example, insert + single page + ISIS at
        /// page 3 gives " -ipz3". The page number is added only for insert or rescan.
        /// </summary>
        private void ScanStart(string filename, bool select = false, bool settings = false, bool filemode = false, bool singlepage = false, bool insert = false, bool rescan = false, int pagenum = 0)
        {
            if (!_activated) { return; }
            // This is cleared first so a failure before the process starts leaves ScanDone
            // returning false.
            _scanStarted = false;
            fc.SetLicenseKeys();
            // The flag file is fixed on the first call only. Later calls keep the same path while
            // _fileFlag is set.
            SetFileFlag(filename);
            var scanProcess = GetScanProcess(filename, ConfigFile);
            if (select) { scanProcess.Arguments += " -c"; }
            else if (settings) { scanProcess.Arguments += " -s"; }
            else if (filemode) { scanProcess.Arguments += " -f"; }
            else if (insert) { scanProcess.Arguments += " -i"; }
            else if (rescan) { scanProcess.Arguments += " -r"; }
            else
            {
                scanProcess.Arguments += " -b";
                if (JobSettings != null && JobSettings.ConfigFile.Job.Scan.ShowSettings) { scanProcess.Arguments += "s"; }
            }
            if (singlepage) { scanProcess.Arguments += "p"; }
            if (_scanISIS) { scanProcess.Arguments += "z"; }
            if (pagenum > 0 && (insert | rescan)) { scanProcess.Arguments += pagenum.ToString(); }
            // The scan counts as started even when an earlier scan process is still running, so
            // ScanDone then tracks that process.
            _scanStarted = true;
            // A scan that is still running is not started again.
            if (!ProcessExists(_pidScan))
            {
                fc.ProcLog.Append("Starting Scan. Flags: " + scanProcess.Arguments, "Scan", DiagLevel.Debug);
                var process = System.Diagnostics.Process.Start(scanProcess);
                _pidScan = process.Id;
                return;
            }
            fc.ProcLog.Append("Scan process " + _pidScan.ToString() + " is still running; not starting another. Flags: " + scanProcess.Arguments, "Scan", DiagLevel.Debug);
        }


        private ProcessStartInfo GetScanProcess(string ScanFile, string ConfigFile)
        {
            var myProcessInfo = new ProcessStartInfo();
            myProcessInfo.CreateNoWindow = true;
            myProcessInfo.UseShellExecute = false;
            myProcessInfo.FileName = Path.Combine(ApplicationInfo.EXEFolder, "ScanProcess.exe");
            myProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
            var streamName = "";

            // The pipe name carries this process's id, so several hosts can each run their own
            // scanner process.
            streamName = "SimpleScan" + Process.GetCurrentProcess().Id.ToString();
            if (string.IsNullOrEmpty(ConfigFile)) { myProcessInfo.Arguments = streamName + " \"" + ScanFile + "\" \"\""; }
            else { myProcessInfo.Arguments = streamName + " \"" + ScanFile + "\" \"" + ConfigFile + "\""; }
            return myProcessInfo;
        }
        #endregion

        #region Licensing
        /// <summary>
        /// Whether a Professional (ICR) license is active.
        /// </summary>
        public bool ProfessionalLicensed { get { return ProLicensed; } }
        #endregion

        #region Barcode Functions
        private Simple.BarcodeEdit.BarcodeEditor bcEdit
        {
            get
            {
                if (!_activated) { return null; }
                if (_bcEdit == null)
                {
                    if (JobSettings != null)
                    {
                        switch (JobSettings.ConfigFile.Job.Barcode.BarcodeEngine)
                        {
                            case 0:
                                _bcEdit = new Simple.BarcodeEdit.BarcodeDTK(string.Empty, JobSettings);
                                break;
                            case 1:
                                _bcEdit = new Simple.BarcodeEdit.BarcodeDTK(string.Empty, JobSettings);
                                break;
                            case 2:
                                _bcEdit = new Simple.BarcodeEdit.BarcodeVoter(string.Empty, JobSettings);
                                ((Simple.BarcodeEdit.BarcodeVoter)_bcEdit).EnableEngines(true, true, AdvancedBarcodeEnabled);
                                break;
                            case 3:
                                _bcEdit = new Simple.BarcodeEdit.BarcodeAtalasoft(string.Empty, JobSettings);
                                break;
                            case 4:
                                if (AdvancedBarcodeEnabled) { _bcEdit = new Simple.BarcodeEdit.BarcodeClearImage(string.Empty, JobSettings); }
                                else
                                {
                                    _bcEdit = new Simple.BarcodeEdit.BarcodeVoter(string.Empty, JobSettings);
                                    ((Simple.BarcodeEdit.BarcodeVoter)_bcEdit).EnableEngines(true, true, false);
                                }
                                break;
                        }
                    }
                    else { _bcEdit = new Simple.BarcodeEdit.BarcodeAtalasoft(string.Empty, null); }
                }
                return _bcEdit;
            }
        }

        /// <summary>
        /// Reads all possible barcodes on any page of a multi-page file
        /// </summary>
        /// <remarks>The most effective way to read barcodes in the middle or at the end of a multi-page
        /// file is to read them all, and then to determine which are the ones actually wanted using the
        /// "matching" method</remarks>
        public string ReadBarcodes(string SourceFile, string BarcodeTypes, bool EnhancedAnalysis = false, int PageNumber = 1, string XmlFile = "", bool TestMode = false)
        {
            var engine = -1;
            var barcodeType = "Unknown or all";
            var confidence = 0;
            bool overridSettings = false;
            try
            {
                if (!_activated) { return string.Empty; }
                if (TestMode)
                {
                    // Test mode reads at 400 dpi with every engine and type enabled at zero
                    // confidence. The job's settings are changed for that and restored in finally.
                    fc.SetPDFResolution(400, 400);
                    fc.UseAdvancedPDFDecoder = false;
                    if (JobSettings != null)
                    {
                        engine = JobSettings.ConfigFile.Job.Barcode.BarcodeEngine;
                        barcodeType = JobSettings.ConfigFile.Job.Barcode.BarcodeType;
                        confidence = JobSettings.ConfigFile.Job.Barcode.BarcodeConfidence;
                        overridSettings = true;
                        JobSettings.ConfigFile.Job.Barcode.BarcodeEngine = 2;
                        JobSettings.ConfigFile.Job.Barcode.BarcodeType = "Unknown or all";
                        JobSettings.ConfigFile.Job.Barcode.BarcodeConfidence = 0;
                    }
                    // The cached editor is dropped so it is rebuilt from the test settings. It is
                    // dropped again in finally so the next read uses the restored ones.
                    _bcEdit = null;
                    bcEdit.BarcodeTypes = "Unknown or all";
                    fc.UseAdvancedPDFDecoder = true;
                }
                else
                {
                    bcEdit.BarcodeTypes = BarcodeTypes;
                    _bcCount++;
                    // Every 10th ordinary read forces a full collection and runs pending
                    // finalizers, releasing image memory between reads.
                    if (_bcCount >= 10)
                    {
                        _bcCount = 0;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    if (JobSettings != null)
                    {
                        fc.SetPDFResolution(JobSettings.ConfigFile.Job.Advanced.PdfX, JobSettings.ConfigFile.Job.Advanced.PdfY);
                        bcEdit.TBR = JobSettings.ConfigFile.Job.Barcode.BarcodeTBR;
                    }
                    else { fc.SetPDFResolution(400, 400); }
                }
                bcEdit.Image = SourceFile;
                bcEdit.PdfPassword = fc.PdfPassword;
                bcEdit.EnhancedAnalysis = (EnhancedAnalysis | TestMode);

                // Fields on a page other than the one the caller is reading can still be filled from that page,
                // and a field whose templates use more than one barcode needs every barcode on its page - not
                // just the first one a per-page read stops at. Reading (and counting) every page keeps such
                // fields working while still stopping as soon as every field is filled.
                var fieldPages = TestMode ? new List<int>() : BarcodeFieldPages(PageNumber);
                // With one page or none needed besides the caller's, a single-page read is enough.
                if (PageNumber > 0 && fieldPages.Count <= 1)
                {
                    bcEdit.PageNumber = PageNumber;
                    bcEdit.RecognizeBarcodes();
                }
                else if (PageNumber > 0) { RecognizePages(SourceFile, fieldPages, false); }
                else { RecognizeEveryPage(SourceFile, fieldPages); }
                var result = bcEdit.GetResultString();
                Diag.Verbose("Read with " + bcEdit.Engine + ": " + result);
                // Results are matched to fields here, so GetBarcode can answer later without
                // reading again.
                bcValues = bcEdit.MatchAllFields();
                var matched = bcEdit.GetResultString();
                if (matched != result) { Diag.Verbose("After field matching: " + matched); }
                if (!string.IsNullOrEmpty(XmlFile)) { bcEdit.GetResultXml(XmlFile); }
                return bcEdit.GetResultString();
            }
            catch (Exception ex) { Diag.Error("Error reading barcodes " + ex.Message, ex); return string.Empty; }
            finally
            {
                if (TestMode)
                {
                    if (overridSettings && JobSettings != null)
                    {
                        JobSettings.ConfigFile.Job.Barcode.BarcodeEngine = engine;
                        JobSettings.ConfigFile.Job.Barcode.BarcodeType = barcodeType;
                        JobSettings.ConfigFile.Job.Barcode.BarcodeConfidence = confidence;
                    }
                    _bcEdit = null;
                }
            }
        }

        /// <summary>
        /// How many barcode fields the job declares. Reading can stop once this many have
        /// been filled.
        /// </summary>
        private int BarcodeFieldCount()
        {
            var fields = 0;
            if (JobSettings != null)
            {
                foreach (var indexField in JobSettings.ConfigFile.Job.Index.FieldList)
                {
                    if (indexField.Type == FieldType.Barcode.ToString()) { fields++; }
                }
            }
            // No settings, or no barcode fields declared: one barcode is enough.
            return fields >= 1 ? fields : 1;
        }

        /// <summary>How many barcode fields have been filled by matching <paramref name="results"/>.</summary>
        private int FieldsFilled(List<Simple.BarcodeEdit.BarcodeStats> results)
        {
            // Without barcode fields every found barcode counts. Otherwise only barcodes that
            // match a field count, in page order and then top to bottom.
            if (JobSettings == null || !JobSettings.ConfigFile.Job.Index.FieldList.Any(f => f.Type == FieldType.Barcode.ToString())) { return results.Count; }
            var matched = bcEdit.MatchAllFields(results.OrderBy(o => o.Page).ThenBy(o => o.y).ToList());
            return matched.Count;
        }

        /// <summary>
        /// Reads every page of the document, so a field whose templates use more than one barcode
        /// on its page is still filled. Stops as soon as every barcode field is filled and the last
        /// page a field asks for has been read, or after every page has been read.
        /// </summary>
        private void RecognizeEveryPage(string SourceFile, List<int> fieldPages)
        {
            var pageCount = BarcodePageCount(SourceFile);

            // The last page a field asks for must still be read even when earlier pages
            // have already filled everything.
            var readAtLeast = fieldPages.Count > 0 ? Math.Min(fieldPages.Max(), pageCount) : 0;
            RecognizePages(SourceFile, Enumerable.Range(1, pageCount), true, readAtLeast);
        }

        /// <summary>
        /// The pages a barcode read really needs, in page order: the caller's own page and the
        /// page each barcode field is normally found on.
        /// </summary>
        private List<int> BarcodeFieldPages(int callerPage)
        {
            var pages = new SortedSet<int>();
            if (callerPage > 0) { pages.Add(callerPage); }
            if (JobSettings != null)
            {
                foreach (var field in JobSettings.ConfigFile.Job.Index.FieldList)
                {
                    if (field.Type == FieldType.Barcode.ToString() && field.OcrPagenum > 0) { pages.Add(field.OcrPagenum); }
                }
            }
            return pages.ToList();
        }

        /// <summary>The number of pages in the document, or 1 if it cannot be read.</summary>
        private int BarcodePageCount(string SourceFile)
        {
            int pageCount;
            try { pageCount = fc.GetPageCount(SourceFile); }
            catch { pageCount = 1; }
            // An unreadable file or zero pages counts as 1 page.
            return pageCount >= 1 ? pageCount : 1;
        }

        /// <summary>Reads the given (1-based) pages one at a time in the order supplied.</summary>
        /// <param name="stopWhenFound">Stop as soon as every barcode field is filled AND
        /// <paramref name="readAtLeast"/> has been reached. False reads all of the pages.</param>
        private void RecognizePages(string SourceFile, IEnumerable<int> pagesToRead, bool stopWhenFound, int readAtLeast = 0)
        {
            var pageCount = BarcodePageCount(SourceFile);
            var fieldCount = BarcodeFieldCount();
            var results = new List<Simple.BarcodeEdit.BarcodeStats>();
            var raw = new List<Simple.BarcodeEdit.BarcodeStats>();
            var read = 0;
            foreach (var cPage in pagesToRead)
            {
                // Pages outside 1..pageCount are skipped, and they do not count as read.
                if (cPage < 1 || cPage > pageCount) { continue; }
                bcEdit.PageNumber = cPage;
                bcEdit.RecognizeBarcodes();
                read++;
                // Sequence is renumbered across pages, so the merged lists are numbered 0, 1, 2...
                // in read order.
                foreach (var s in bcEdit.RawResults) { s.Sequence = raw.Count; raw.Add(s); }
                foreach (var s in bcEdit.BarcodeResults) { s.Sequence = results.Count; results.Add(s); }
                if (stopWhenFound && cPage >= readAtLeast && FieldsFilled(results) >= fieldCount) { break; }
            }
            // The merged lists replace the editor's per-page results, so later matching sees every
            // page read.
            bcEdit.BarcodeResults = results;
            bcEdit.RawResults = raw;
            Diag.Verbose(string.Format("Barcode page read covered {0} of {1} page(s), found {2} barcode(s) for {3} field(s)", read, pageCount, results.Count, fieldCount));
        }

        /// <summary>
        /// Loads the barcode values detected when the page was scanned, instead of reading the
        /// page again, and matches them to their fields.
        /// </summary>
        public bool LoadBarcodeSidecar(string ImageFile, bool Delete = true)
        {
            try
            {
                if (!_activated) { return false; }
                if (!bcEdit.LoadResults(ImageFile, Delete)) { return false; }

                // Match fields now rather than leaving it to the first GetBarcode call, so the
                // scan-time values are already matched to their own fields when OCR reads them.
                bcValues = bcEdit.MatchAllFields();
                Diag.Write("Loaded scan-time barcode values " + bcEdit.GetResultString(), DiagLevel.Debug);
                return true;
            }
            catch (Exception ex) { Diag.Warn("Error loading barcode sidecar " + ex.Message); return false; }
        }

        /// <summary>
        /// The matched results as a string - the same shape ReadBarcodes returns.
        /// </summary>
        public string GetBarcodeResults()
        {
            try
            {
                if (!_activated) { return string.Empty; }
                return bcEdit.GetResultString();
            }
            catch { return string.Empty; }
        }

        public bool HasBarcodeSidecar(string ImageFile)
        {
            try { return File.Exists(Simple.BarcodeEdit.BarcodeEditor.SidecarPath(ImageFile)); }
            catch { return false; }
        }

        public void MoveBarcodeSidecar(string SourceFile, string DestFile)
        {
            try
            {
                var source = Simple.BarcodeEdit.BarcodeEditor.SidecarPath(SourceFile);
                var dest = Simple.BarcodeEdit.BarcodeEditor.SidecarPath(DestFile);
                // Moving a sidecar onto itself, or a missing sidecar, is a no-op. An existing
                // destination sidecar is replaced.
                if (source.Equals(dest, StringComparison.OrdinalIgnoreCase) || !File.Exists(source)) { return; }
                Files.Delete(dest, true, false, 50);
                File.Move(source, dest);
            }
            catch (Exception ex) { Diag.Warn("Error moving barcode sidecar " + ex.Message); }
        }

        public void DeleteBarcodeSidecar(string ImageFile)
        {
            try { Files.Delete(Simple.BarcodeEdit.BarcodeEditor.SidecarPath(ImageFile), true, false, 50); }
            catch (Exception ex) { Diag.Warn("Error deleting barcode sidecar " + ex.Message); }
        }

        /// <summary>
        /// Removes barcode sidecars left in a folder, so a stale sidecar from an earlier scan
        /// is never matched to a new scan's output.
        /// </summary>
        public int DeleteBarcodeSidecars(string FolderPath)
        {
            var deleted = 0;
            try
            {
                if (string.IsNullOrWhiteSpace(FolderPath) || !Directory.Exists(FolderPath)) { return 0; }
                foreach (var sidecar in Directory.GetFiles(FolderPath, "*.BARCODES"))
                {
                    Files.Delete(sidecar, true, false, 50);
                    deleted++;
                }
                if (deleted > 0) { Diag.Write(string.Format("Removed {0} leftover barcode sidecar(s) from {1}", deleted, FolderPath), DiagLevel.Info); }
            }
            catch (Exception ex) { Diag.Warn("Error clearing barcode sidecars " + ex.Message); }
            return deleted;
        }

        public string GetBarcode(int fieldNumber)
        {
            if (bcValues == null) { return string.Empty; }
            // bcValues is keyed from 1, while callers pass a 0-based field number.
            if (!bcValues.ContainsKey(fieldNumber + 1)) { return string.Empty; }
            return bcValues[fieldNumber + 1];
        }

        public int GetMatchingField(string value, bool clear)
        {
            var values = value.Split('|');
            var ret = -1;
            // Each "|" part is matched in turn, and only the last part's result is returned.
            foreach (var v in values) { ret = bcEdit.GetMatchingField(v); }

            if (clear)
            {
                //Reset the values
                bcValues = bcEdit.MatchAllFields();
                // After a clear, the stored barcodes are emptied so later matching cannot reuse
                // them.
                bcEdit.BarcodeResults = new List<Simple.BarcodeEdit.BarcodeStats>(); //Remove any stored barcodes to avoid confusion later
            }
            return ret;
        }

        public void CropImage(string SourceFile, string DestFile, int x, int y, int w, int h, int Page,bool Binarize)
        {
            if (!_activated) { return; }
            if (h == 0 || w == 0) { return; }
            if (JobSettings != null) SetPDFResolution(JobSettings.ConfigFile.Job.Advanced.PdfX, JobSettings.ConfigFile.Job.Advanced.PdfY);
            var rect = new System.Drawing.Rectangle(x, y, w, h);
            fc.CropImage(SourceFile, DestFile, rect, Page, Binarize);
        }
        #endregion

        #region Text Functions
        public string CaseFix(string Text, int CaseFixType)
        {
            switch (CaseFixType)
            {
                case 1:
                    return Text.ToUpper();
                case 2:
                    return Text.ToLower();
                case 3:
                    return Simple.FileFunctions.Strings.TitleCase(Text);
            }
            return Text;
        }

        public string GetMatchingTable(int fieldNumber, string tableText)
        {
            if (JobSettings == null) { return string.Empty; }
            try
            {
                if (!string.IsNullOrEmpty(tableText))
                {
                    // With table text the call parses and caches. With empty text it answers for
                    // one field from that cache.
                    _lastTableText = tableText; //save this off for calls from key-value fields
                    _tableFields.Clear();
                    foreach (var field in JobSettings.ConfigFile.Job.Index.FieldList)
                    {
                        if (field.Type == FieldType.Table.ToString() && !OCREdit.OCRMatch.IsKeyValueTemplate(field.Template))
                        {
                            // A table template is "row,title" pairs separated by "|". For example,
                            // "2,Amount|3" gives (2,"Amount") and (3,"").
                            var ts = field.Template.Split('|'); //Format is Number of row to search, number of column to use,title
                            var tf = new List<KeyValuePair<int, string>>();
                            foreach (var tv in ts)
                            {
                                var s = tv.Split(',');
                                KeyValuePair<int, string> kv = new KeyValuePair<int, string>();
                                if (s.Length == 2) { kv = new KeyValuePair<int, string>(s[0].CInt(), s[1]); }
                                else { kv = new KeyValuePair<int, string>(s[0].CInt(), ""); }
                                tf.Add(kv);
                            }
                            _tableFields.Add(field.Number - 1, tf);
                        }
                    }
                    var tables = tableText.StringBetween("\nTABLE_", "\nPAGE TEXT", true);
                    _matchingTables.Clear();
                    foreach (var table in tables.Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!table.Contains("PAGE TEXT"))
                        {
                            var part0 = table.StringBetween("TABLE_", "\n").Trim().Split('_');
                            KeyValuePair<int, string> kv2 = new KeyValuePair<int, string>();
                            var tableTextVal = table.Trim().Substring(table.Trim().IndexOf("\n")).Replace("\n", "");
                            // A trailing row separator is removed so no empty last row is
                            // returned.
                            if (tableTextVal.EndsWith(JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator))
                            {
                                tableTextVal = tableTextVal.Substring(0, tableTextVal.Length - JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator.Length); //Trim off the last row - it's broken for anything we use
                            }
                            kv2 = new KeyValuePair<int, string>(part0[1].CInt(),tableTextVal);
                            _matchingTables.Add(part0[0].CInt(), kv2);
                        }
                    }
                }
                else
                {
                    if (fieldNumber >= 0 && fieldNumber < JobSettings.ConfigFile.Job.Index.FieldList.Count &&
                        OCREdit.OCRMatch.IsKeyValueTemplate(JobSettings.ConfigFile.Job.Index.FieldList[fieldNumber].Template))
                    {
                        return SearchTemplate(_lastTableText, fieldNumber);
                    }
                    if (!_tableFields.ContainsKey(fieldNumber)) { return string.Empty; }
                    var matchingFields = _tableFields[fieldNumber];
                    var matchString = new StringBuilder();
                    foreach (var tr in _matchingTables)
                    {
                        var rowString = string.Empty;
                        foreach (var tf in matchingFields)
                        {
                            if (string.IsNullOrWhiteSpace(tf.Value) && tf.Key == tr.Value.Key)
                            {
                                rowString = tr.Value.Value;
                            }
                            else if (!string.IsNullOrWhiteSpace(tf.Value) && Math.Abs(tf.Key - tr.Value.Key) == 0)
                            {
                                if (string.IsNullOrWhiteSpace(tf.Value)) { rowString = tr.Value.Value; }
                                else
                                {
                                    var tableHeader = GetTableHeader(tr.Value.Value, tr.Value.Key, JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator, JobSettings.ConfigFile.Job.Ocr.OcrDictSeparator);
                                    var r = tableHeader.CountChar(JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator);
                                    var r0 = 1;
                                    if (tableHeader.Contains(tf.Value.Replace("-", ""))) //Found a matching section
                                    {
                                        // A title starting with "-" keeps the header row in the
                                        // result.
                                        if (tf.Value.StartsWith("-")) { r0 = 0; } //A leading dash keeps the header row too
                                        rowString = tr.Value.Value;
                                        for (; r > r0; r--) { rowString = rowString.Substring(rowString.IndexOf(JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator, 0) + 1); }
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(rowString))
                        {
                            // Matches from several tables are joined with the row separator.
                            if (matchString.Length > 0) { matchString.Append(JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator); }
                            matchString.Append(rowString);
                        }
                    }
                    return matchString.ToString();
                }
            }
            catch (Exception ex) { Diag.Error("Error Parsing Tables: " + ex.Message, ex); }
            return string.Empty;
        }

        private string GetTableHeader(string tableText, int colCount, string rowSep = "~", string colSep = "|")
        {
            var tableReturn = new StringBuilder();
            if (string.IsNullOrEmpty(tableText)) { return string.Empty; }
            var rows = tableText.Split(new[] { rowSep }, StringSplitOptions.None);
            var r = 1;
            var c = 1;
            var alphaPercent = 0.0;
            if (rows.Count() < 2) { return string.Empty; } //Nothing to do
            foreach (var row in rows)
            {
                var alphaCount = row.Where((t, i) => Char.IsLetter(row, i)).Count();
                var cols = row.Split(new[] { colSep }, StringSplitOptions.None);
                var percent = (double)alphaCount / (double)row.Count();
                // Leading rows count as header while they are mostly letters or narrower than the
                // table. At most 3 rows are taken, and never the last row.
                if (r == 1 || percent > 0.75 || cols.Length < colCount)
                {
                    tableReturn.Append(row + rowSep);
                    r++;
                    if (r > 4 || r > (rows.Count() - 1)) { return tableReturn.ToString(); }
                    if (percent > alphaPercent) { alphaPercent = percent; }
                    if (cols.Length > c) { c = cols.Length; }
                }
                else { break; } //Done determining the table header
            }
            return tableReturn.ToString();
        }

        /// <summary>
        /// Handles the case where the table is ignored (IgnoreTableTitle true), but the user still
        /// needs to end up with a row title+data structure. If the data fields (numbered higher)
        /// still have headings in their OCR parameters, expand the csv into individual fields.
        /// </summary>
        /// <example>
        /// From a sample it strips the middle column from the end result.
        /// from: Subtl total from above linked invoice; Uttered Disallowance; Subtotal;$ 2720.09; $ 29.44; $ 2749.53; Policy Balance; Please pay this amount, now due; $ 2720.09;$ 29.44; $ 2749.53
        /// to: Subtl total from above linked invoice; Subtotal; $ 2749.53; Policy Balance; $ 2749.53
        /// </example>
        public string ExpandTableCSV(string rowValues, bool titleRow)
        {
            if (JobSettings == null) { return rowValues; }
            if (!JobSettings.ConfigFile.Job.Log.ExpandTable || !JobSettings.HasTableField) { return rowValues; }
            var rowSep = JobSettings.ConfigFile.Job.Ocr.OcrRowSeparator;
            var colSep = JobSettings.ConfigFile.Job.Ocr.OcrDictSeparator;
            var delimiter = JobSettings.ConfigFile.Job.Log.ColumnDelimiter;
            var logDelimiter = delimiter;
            var logQuotes = JobSettings.ConfigFile.Job.Log.LogQuotes;
            var multiRow = false;
            if (logQuotes)
            {
                logDelimiter = "\"" + delimiter + "\"";
                // With quoting, the outer quotes are removed and the delimiter is matched together
                // with its quotes.
                rowValues = rowValues.Substring(1, rowValues.Length - 2);
            }
            var rowParts = rowValues.Split(new string[] { logDelimiter }, StringSplitOptions.None);
            var cols = new List<string[]>();
            var tableCol = 0;
            // The first part holding a column separator is taken as the table. Only that part is
            // expanded.
            foreach (var part in rowParts)
            {
                if (part.Contains(colSep))
                {
                    var rowSplit = part.Split(new string[] { rowSep }, StringSplitOptions.None);
                    if (rowSplit.Length == 0) { break; }
                    foreach (var row in rowSplit) { cols.Add(row.Split(new string[] { colSep }, StringSplitOptions.None)); }
                    break;
                }
                tableCol++;
            }
            var ret = new StringBuilder();
            // With no table part, the row is returned as one record.
            if (tableCol >= rowParts.Length) { Simple.FileFunctions.Strings.AppendDelimiter(rowValues, delimiter, logQuotes, ret); return ret.ToString(); }
            if (tableCol > 0 && tableCol < rowParts.Length) { multiRow = !titleRow && JobSettings.ConfigFile.Job.Index.FieldList[tableCol].Template.Contains(","); }
            var firstCol = true;
            foreach (var col in cols)
            {
                // For a data row whose template lists columns, the first table row is skipped.
                if (multiRow) { multiRow = false; }
                else
                {
                    if (firstCol) { firstCol = false; }
                    else { ret.AppendLine(); }
                    if (tableCol > 0) { for (var i = 0; i < tableCol; i++) { Simple.FileFunctions.Strings.AppendDelimiter(rowParts[i], delimiter, logQuotes, ret); } }
                    foreach (var value in col) { Simple.FileFunctions.Strings.AppendDelimiter(value, delimiter, logQuotes, ret); }
                    if (tableCol < rowParts.Length-1) { for (var i = tableCol+1; i < rowParts.Length; i++) { Simple.FileFunctions.Strings.AppendDelimiter(rowParts[i], delimiter, logQuotes, ret); } }
                    if (ret.ToString().EndsWith(delimiter)) { ret.Remove(ret.Length - delimiter.Length, delimiter.Length); }
                    // A title row produces a single line.
                    if (titleRow) { break;}
                }
            }
            return ret.ToString();
        }

        /// <summary>True when the selected export connection can hold relational export tables.</summary>
        public bool UsesTableDbExport() {
            if (JobSettings == null) { return false; }
            try { return new TableFieldExporter(JobSettings).HasChildTableFields; }
            catch (Exception ex) { Diag.Error("Could not determine table export configuration: " + ex.Message, ex); return false; }
        }

        /// <summary>Writes repeated rows of Table-DB child-table fields into the configured tables.</summary>
        public string ExportTableRows(string connectionString, ref string[] indexValues, string outputFilePath, string batchId, int connectTimeoutSeconds)
        {
            if (JobSettings == null) { return string.Empty; }
            try
            {
                var exporter = new TableFieldExporter(JobSettings);
                var result = exporter.Export(connectionString, indexValues, outputFilePath, batchId, connectTimeoutSeconds);
                if (string.IsNullOrEmpty(result) && exporter.RowsWritten > 0) { Diag.Write("Table field export wrote " + exporter.RowsWritten + " row(s).", DiagLevel.Info); }
                return result;
            }
            catch (Exception ex)
            {
                Diag.Error("Table field export failed: " + ex);
                return "Table field export failed: " + ex.Message;
            }
        }
        #endregion

        #region OCR Functions
        private Simple.OCREdit.OCREditor imgOCR
        {
            get
            {
                if (_imgOCR == null) { _imgOCR = new Simple.OCREdit.OCREditor(); }
                return _imgOCR;
            }
        }

        public void OCRImage(string InFile, string OutFile)
        {
            if (!_activated) { return; }
        }

        public string GetPDFText(string SourceFile, string DestFile = "", bool UseUnicode = false, int PageNumber = 0)
        {
            if (!_activated) { return string.Empty; }
            var ps = ((char)12).ToString();
            if (JobSettings != null) { ps = JobSettings.ConfigFile.Job.Advanced.PageBreak.ReplaceAscii(); }
            return fc.GetPDFText(SourceFile, DestFile, UseUnicode, false, ps, PageNumber);
        }

        public string GetTextRegion(string text, int X, int Y, int w, int h) {
            return OCREdit.OCRMatch.GetTextRegion(text, X, Y, w, h);
        }

        #region OCR Conversion Functions
        public bool CancelBatch { get; set; }

        public bool RunOcr(string InFile, string OutFile, bool FullPage, bool RotateOnly, bool ZoneMode, int TimeoutMs, bool IsCloudEngine, bool SkipPdfTextExtraction, bool UseUnicodeText)
        {
            if (!_activated) { return false; }

            // A change of file type restarts the OCR process.
            var fileExtension = Path.GetExtension(InFile);
            // The OCR worker is kept running between calls. Switching file extension stops it so
            // the next call starts one that suits the new type. Full-page rotate calls do not
            // count as a change.
            if (RotateOnly)
            {
                if (string.IsNullOrEmpty(_lastRotateType)) { _lastRotateType = fileExtension; }
                else if (!string.Equals(fileExtension, _lastRotateType, StringComparison.OrdinalIgnoreCase) && !FullPage)
                {
                    _lastRotateType = fileExtension;
                    StopOCR();
                }
            }
            else if (!FullPage)
            {
                if (string.IsNullOrEmpty(_lastOcrType)) { _lastOcrType = fileExtension; }
                else if (!string.Equals(fileExtension, _lastOcrType, StringComparison.OrdinalIgnoreCase))
                {
                    _lastOcrType = fileExtension;
                    StopOCR();
                }
            }

            // When the output replaces the input, OCR works from a temp copy.
            var workingFile = InFile;
            // OCR in place would overwrite its own input. The source is moved to a temp file and
            // OCR writes to the original name.
            if (string.Equals(InFile, OutFile, StringComparison.OrdinalIgnoreCase))
            {
                workingFile = Files.TempFileExt(InFile, "Simple Software");
                File.Move(InFile, workingFile);
            }

            var errorFile = OutFile.SetType("ocrerror");
            try
            {
                // A stale error file from an earlier run would otherwise be read as this run's
                // failure.
                if (File.Exists(errorFile)) { File.Delete(errorFile); }
            }
            catch { }

            StartOCR(workingFile, OutFile, FullPage, true, RotateOnly, ZoneMode);

            var textExtension = "txt";
            if (JobSettings != null) { textExtension = JobSettings.ConfigFile.Job.Ocr.TextFileType; }
            var textFile = OutFile.SetType(textExtension);

            var cloudWorkerShared = IsCloudEngine && !RotateOnly;
            var elapsed = 0;
            bool fileCreated;
            var timedOut = false;
            // Past the timeout, keep waiting while the OCR process still gains CPU time, up to an
            // extended limit; a process whose CPU time has stopped rising for 30 seconds is hung.
            var lastWork = fc.OcrProcessorTime(FullPage, RotateOnly, ZoneMode);
            var watchdogElapsed = 0;
            var stallMs = 0;
            // The hard limit is TimeoutMs plus the larger of four timeouts and 10 minutes. For
            // example, TimeoutMs 60000 gives an extension of 600000, so the loop ends at 660000 ms
            // at the latest.
            var extensionMs = Math.Max(TimeoutMs * 4, 600000);
            while (true)
            {
                // A cloud worker writes only the text sidecar. Local OCR may write the output
                // file, or the text file unless it is rotate-only.
                fileCreated = cloudWorkerShared ? File.Exists(textFile) : File.Exists(OutFile) || (!RotateOnly && File.Exists(textFile));
                if (fileCreated || CancelBatch) { break; }
                if (elapsed >= TimeoutMs)
                {
                    // CPU time is sampled about every 2000 ms after the time-out, not on every 20
                    // ms tick.
                    if (watchdogElapsed >= 2000)
                    {
                        watchdogElapsed = 0;
                        var work = fc.OcrProcessorTime(FullPage, RotateOnly, ZoneMode);
                        var progressing = work.HasValue && (!lastWork.HasValue || work.Value > lastWork.Value);
                        if (!progressing)
                        {
                            // No reading at all, or no progress for too long: give up.
                            if (!work.HasValue || stallMs >= 30000) { timedOut = true; break; }
                        }
                        else
                        {
                            if (stallMs > 0) { fc.ProcLog.Append(string.Format("OCR still working after {0}ms - extending the wait for {1}", elapsed, InFile), "OCR", DiagLevel.Debug); }
                            lastWork = work;
                            stallMs = 0;
                        }
                    }
                    if (elapsed >= TimeoutMs + extensionMs) { timedOut = true; break; }
                    // stallMs grows by 20 on every tick after the time-out and is reset only when
                    // CPU time rises. Thirty seconds without progress ends the wait.
                    stallMs += 20;
                    watchdogElapsed += 20;
                }
                // DoEvents keeps the host's UI alive during the poll, and lets CancelBatch be set
                // from it.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
                elapsed += 20;
            }

            // Output found on the first check means it was there before this OCR run wrote
            // anything.
            if (elapsed == 0 & fileCreated) { fc.ProcLog.Append("OCR output file already existed!", "OCR", DiagLevel.Debug); }
            if (timedOut) { fc.ProcLog.Append("OCR Timeout Exceeded for " + InFile, "OCR", DiagLevel.Debug); }

            if (File.Exists(errorFile))
            {
                var message = "";
                try
                {
                    message = File.ReadAllText(errorFile).Trim();
                    File.Delete(errorFile);
                }
                catch { }
                fc.ProcLog.Append("OCR failed for " + InFile + (message.Length > 0 ? ": " + message : ""), "OCR", DiagLevel.Error);
                return false;
            }

            // Annotations are only carried over when OCR really finished, not after a time-out or
            // cancel.
            if (fileCreated && !timedOut) { KeepAnnotations(workingFile, OutFile, RotateOnly); }

            // The PDF text is extracted only when the text sidecar is missing or empty.
            if (!SkipPdfTextExtraction && FileTypes.IsPDF(OutFile) && (!File.Exists(textFile) || new FileInfo(textFile).Length <= 0))
            {
                GetPDFText(OutFile, textFile, UseUnicodeText);
            }
            return fileCreated;
        }

        /// <summary>
        /// Keeps a file's existing annotations when OCR has written its result to another file.
        /// </summary>
        /// <remarks>
        /// An auto-rotated file of the same type that would lose its annotations is restored
        /// from the source instead; a PDF result gains the source's annotations.
        /// </remarks>
        private void KeepAnnotations(string source, string output, bool rotateOnly)
        {
            try
            {
                if (string.IsNullOrEmpty(source) || !File.Exists(source) || !File.Exists(output) || string.Equals(source, output, StringComparison.OrdinalIgnoreCase)) { return; }

                // OCR may still be writing the output.
                Files.WaitForFileInUse(output, 1000, 50);

                // .tif and .tiff are treated as one type through IsInType, even though their
                // extensions differ.
                var sameType = string.Equals(FileTypes.GetFileExtension(source), FileTypes.GetFileExtension(output), StringComparison.OrdinalIgnoreCase)
                    || (FileTypes.IsInType(source, new[] { "tif" }) && FileTypes.IsInType(output, new[] { "tif" }));

                if (rotateOnly && sameType)
                {
                    // A file that had annotations must keep them, even at the cost of the rotation.
                    if (ImageEdit.OcrAnnotations.HasAnnotations(source) && !ImageEdit.OcrAnnotations.HasAnnotations(output))
                    {
                        File.Copy(source, output, true);
                        fc.ProcLog.Append("Auto-rotate would have discarded this document's annotations, so it was left unrotated: " + output, "OCR", DiagLevel.Warn);
                    }
                    return;
                }

                if (FileTypes.IsPDF(output)) { ImageEdit.OcrAnnotations.CarryOver(source, output); }
            }
            catch (Exception ex) { fc.ProcLog.Append("Could not keep annotations for " + output + ": " + ex.Message, "OCR", DiagLevel.Warn); }
        }

        public void StartOCR(string SourceFile, string DestFile, bool FullPage = false, bool BatchMode = true, bool RotateOnly = false, bool ZoneMode = false)
        {
            if (!_activated) { return; }
            var tempCreated = false;
            var args = string.Empty;
            var useDetect = false;
            bool useCloud = CloudOCREnabled && JobSettings != null && JobSettings.ConfigFile.Job.Ocr.OcrEngine == 7
                && JobSettings.ConfigFile.Job.Ocr.LlmTextEngine == "FineReader";
            string tmpFile;
            // With FirstPageOnly only page 1 is OCR'd, from a temp TIFF. The text goes to a .txt
            // sidecar beside DestFile instead of a new PDF.
            if (FullPage && JobSettings != null && JobSettings.ConfigFile.Job.Ocr.FirstPageOnly)
            {
                tmpFile = Files.TempFileExt("tif");
                if (fc.SaveTiffPage(SourceFile, tmpFile, 1))
                {
                    // A PDF source is first moved to its PDF destination, so the destination holds
                    // the untouched document while only its text is produced.
                    if (FileTypes.IsPDF(SourceFile) && FileTypes.IsPDF(DestFile) & SourceFile != DestFile) { Files.Move(SourceFile, DestFile); }
                    SourceFile = tmpFile;
                    DestFile = DestFile.SetType("txt"); //Write out the OCR sidecar instead of the pdf
                    tempCreated = true;
                }
            }

            // By default the detect step follows the FineReader licence. A job overrides that with
            // its engine choice (2), and rotate-only goes back to the licence.
            useDetect = FREnabled;
            if (JobSettings != null) { useDetect = JobSettings.ConfigFile.Job.Ocr.OcrEngine == 2; }
            if (RotateOnly) { useDetect = FREnabled; }
            if (JobSettings == null)
            {
                args += " -m";
                if (FREnabled) { args += "a"; }
            }
            else
            {
                var ocrSettings = JobSettings.ConfigFile.Job.Ocr;
                // Cloud OCR applies only with engine 7 in OcrOnly or Hybrid mode, and only when
                // the text engine is not the LLM itself.
                var cloudOcr = CloudOCREnabled && ocrSettings.OcrEngine == 7 && (ocrSettings.LlmAnalysisMode == "OcrOnly" || ocrSettings.LlmAnalysisMode == "Hybrid") && ocrSettings.LlmTextEngine != "LLM";
                string llmEngine = cloudOcr ? ocrSettings.LlmTextEngine : null;
                if (cloudOcr) { FullPage = true; }
                string visionModel = null;
                bool cloudText = false;
                if (cloudOcr && CloudOcrTarget.IsCloudValue(llmEngine))
                {
                    CloudOcrTarget.TryParse(llmEngine, out _, out visionModel);
                    cloudText = true;
                }
                else if (CloudOCREnabled && ocrSettings.AWSEnabled) { visionModel = ocrSettings.CloudModel; cloudText = true; }
                if (cloudText && !RotateOnly)
                {
                    // Cloud OCR replaces FineReader only for extracting the text layer.
                    // Auto-rotate (-r) and select-region OCR (-z) still use the local OCR worker.
                    args += " -cloudocr";
                    // Only the marker for text-only cloud output keeps zone mode. Any vision model
                    // forces full-page.
                    if (visionModel != CloudOcrTarget.TextMarker) { FullPage = true; }
                }
                else if (CloudOCREnabled && ocrSettings.OcrEngine == 7 && !cloudOcr && !RotateOnly)
                {
                    args += " -llm"; // LLM text engine - page text plus key-value pairs
                    FullPage = true;
                }
                else if (RotateOnly)
                {
                    if (FREnabled) { args += " -rrfad"; }
                    else { fc.ProcLog.Append("FineReader OCR license is required for auto-rotate", "OCR", DiagLevel.Warn); }
                }
                else
                {
                    if (ZoneMode) { args += " -zz"; }
                    else if (FullPage)
                    {
                        // Full-page OCR passes each output preference to the worker.
                        args += " -";
                        if (JobSettings.ConfigFile.Job.Batch.OutputType == "PDF/A") { args += "p"; }
                        if (JobSettings.ConfigFile.Job.Batch.AutoRotate) { args += "r"; }
                        if (JobSettings.ConfigFile.Job.Scan.EnableMRC) { args += "c"; }
                        if (JobSettings.ConfigFile.Job.Batch.AutoBinarize) { args += "b"; }
                    }
                    else
                    {
                        // This builds the zone list, but its return value is not added to args.
                        ZoneString();
                        args += " -z";
                    }
                    if (!BatchMode) { args += "m"; }
                    if (ocrSettings.FastOcr) { args += "f"; }
                    if (ocrSettings.OcrEngine == 2 || (cloudOcr && llmEngine == "FineReader")) { if (FREnabled) { args += "a"; } }
                    if (ocrSettings.OcrEngine == 0 || (cloudOcr && llmEngine == "SimpleOCR")) { args += "s"; }
                    // "d" is added once, when a first-page temp file was made.
                    if (tempCreated && !args.Contains("d")) { args += "d"; }
                }
            }
            // The job file goes last, quoted, so paths with spaces stay one argument.
            if (!string.IsNullOrEmpty(ConfigFile)) { args += " \"" + ConfigFile + "\""; }
            fc.StartOCR(SourceFile, DestFile, FullPage, RotateOnly, args, useDetect, useCloud);
        }

        private void PipeConnect(NamedPipeServerStream pipe)
        {
            var retry = 0;
            while (retry < 3)
            {
                try
                {
                    retry++;
                    pipe.WaitForConnection();
                }
                catch
                {
                    pipe.Disconnect();
                    continue;
                }
                break;
            }
        }

        private bool PipeNeedsReset(StreamWriter sw, int pid)
        {
            try
            {
                if (sw == null) { return true; }
                if (!ProcessExists(pid)) { return true; }
                sw.WriteLine(string.Empty);
                sw.Flush();
                return false;
            }
            catch { if (ProcessExists(pid)) { Process.GetProcessById(pid).Kill(); } return true; }
        }

        private void SendPipe(NamedPipeServerStream pipe, StreamWriter sw, string msg)
        {
            if (sw == null) { return; }
            var retry = 0;
            while (retry < 3)
            {
                try
                {
                    retry++;
                    sw.WriteLine(msg);
                    sw.Flush();
                }
                catch
                {
                    pipe.Disconnect();
                    pipe.WaitForConnection();
                    continue;
                }
                break;
            }
        }

        private static ProcessStartInfo GetOCRProcess(string SourceFile, string DestFile, bool Abbyy)
        {
            var myProcessInfo = new ProcessStartInfo();
            myProcessInfo.CreateNoWindow = true;
            myProcessInfo.UseShellExecute = false;
            if (Abbyy) { myProcessInfo.FileName = Path.Combine(Path.Combine(ApplicationInfo.EXEFolder, "ABBYY"), "OCRFineReader.exe"); }
            else { myProcessInfo.FileName = Path.Combine(ApplicationInfo.EXEFolder, "OCRProcess.exe"); }
            myProcessInfo.Arguments = "\"" + SourceFile + "\" \"" + DestFile + "\"";
            myProcessInfo.WindowStyle = ProcessWindowStyle.Hidden;
            return myProcessInfo;
        }

        /// <summary>
        /// Good for stopping any process when an error is encountered.
        /// </summary>
        public void StopOCR() {
            fc.StopOCR();
        }
        #endregion

        #region Atalasoft Functions
        private Simple.OCREdit.SimpleOCR simpleOCR
        {
            get
            {
                if (_simpleOCR == null)
                {
                    _simpleOCR = new Simple.OCREdit.SimpleOCR();
                    _simpleOCR.FileNumberLength = this.FileNumberLength;
                    _simpleOCR.FileSeparator = this.FileSeparator;
                    if (JobSettings != null) { _simpleOCR.PageSeparator = JobSettings.ConfigFile.Job.Advanced.PageBreak; }
                    _simpleOCR.NumberFirstFile = this.NumberFirstFile;
                }
                return _simpleOCR;
            }
        }

        /// <summary>
        /// Counts non-white pixels in an image, or in a specific region of an image.
        /// </summary>
        /// <param name="X">X of topleft of origin for calculation region</param>
        /// <param name="Y">Y of topleft of origin for calculation region</param>
        /// <param name="W">Width of calculation region</param>
        /// <param name="H">Height of calculation region</param>
        public int CountPixels(string SourceFile, int PageNumber, int X, int Y, int W, int H, string RegionFile = "")
        {
            if (!_activated) { return 0; }
            int xres = fc.PDFXResolution;
            int yres = fc.PDFYResolution;
            if (JobSettings != null) { SetPDFResolution(JobSettings.ConfigFile.Job.Advanced.PdfX, JobSettings.ConfigFile.Job.Advanced.PdfY); }
            var img = new AtalaImage(SourceFile, PageNumber, null);
            var rect = new System.Drawing.Rectangle(X, Y, W, H);
            var ret = simpleOCR.CountPixels(img, rect, RegionFile);
            if (JobSettings != null) { SetPDFResolution(xres, yres); }
            return ret;
        }
        /// <summary>
        /// Finds the first Black pixel in an image, starting on the left of the image
        /// </summary>
        /// <param name="file">Source file</param>
        /// <param name="page">Page to analyze</param>
        /// <param name="Start">Start of Y to find the box line</param>
        /// <param name="Threshold">Min number of black pixels to classify this as the top of a box</param>
        /// <param name="Margin">Number of pixels to offset the found val</param>
        public int FindYCoordinate(string file, int page, int Start=0, int Threshold = 100, int Margin = 0)
        {
            if (!_activated) return 0;
            return simpleOCR.FindYCoordinate(file, page, Start, Threshold, Margin);
        }

        /// <summary>
        /// Compares the location of a word or phrase described in Text to the XYWH coordinates provided and calculates the difference.
        /// This function is most useful as a registration mark to check if a form has moved, in order that relative zones can be dynamically
        /// adjusted. See the OCRMatch.HorizAdjust and OCRMatch.VertAdjust properties.
        /// </summary>
        /// <returns>a two integer array, for horizontal and vertical adjustment. it returns 0 if the string is not found</returns>
        public int[] GetZoneAdjustment(string SourceFile, int PageNumber, int X, int Y, int W, int H, string text)
        {
            if (JobSettings != null) { SetPDFResolution(JobSettings.ConfigFile.Job.Advanced.PdfX, JobSettings.ConfigFile.Job.Advanced.PdfY); }
            var srcWords = FindRegistrationText(SourceFile, text);
            // Words are searched in a box grown around the zone: 100 px to each side and 100 px
            // above half the height. For example, X=500,Y=300,W=200,H=40 searches 400,180,400,180.
            var finalWords = fc.GetIntersectingRectangles(srcWords, new RectangleF(X - 100, Y - ((H / 2) + 100), W + 200, (H * 2) + 100));
            var retValue = new int[2];
            // With no match both adjustments stay 0.
            if (finalWords.Count > 0)
            {
                retValue[0] = (int)(finalWords[0].X - X);
                retValue[1] = (int)(finalWords[0].Y - Y);
            }
            return retValue;
        }

        /// <summary>
        /// Finds the locations of the text used for OCR zone registration. Without a registration field
        /// this uses every word matching the text on the page; with one, only the text that matches that
        /// field's OCR template and/or dictionary is used, and nothing when the field has neither.
        /// </summary>
        private List<RectangleF> FindRegistrationText(string SourceFile, string text)
        {
            var fieldNum = JobSettings == null ? -1 : JobSettings.ConfigFile.Job.Ocr.OcrRegistrationField;
            var fields = JobSettings == null ? null : JobSettings.ConfigFile.Job.Index.FieldList;
            // Without a valid registration field, every word matching the text is used.
            if (!_activated || fields == null || fieldNum < 0 || fieldNum >= fields.Count) { return fc.FindAllTextBoundingBoxes(SourceFile, text); }

            var field = fields[fieldNum];
            var hasTemplate = !string.IsNullOrEmpty(field.Template);
            var hasDict = field.UseDictionary.Value && (field.DictStore || !string.IsNullOrWhiteSpace(field.DictFile));
            if (!hasTemplate && !hasDict)
            {
                Diag.Warn("Zone registration: field " + field.Name + " has neither a template nor a dictionary to find on the page; zones are not adjusted.");
                return new List<RectangleF>();
            }
            if (hasDict) { LoadDict(field); }

            // A segment that cannot be read is just text that cannot match, never an error.
            var words = fc.FindAllTextBoundingBoxes(SourceFile, segment =>
            {
                try
                {
                    // The template is applied first and the dictionary then checks its result. A
                    // dictionary-only field checks the raw segment.
                    var result = hasTemplate ? SearchTemplate(segment, fieldNum) : segment;
                    if (hasDict && !string.IsNullOrEmpty(result)) { result = SearchDict(result, fieldNum); }
                    return !string.IsNullOrEmpty(result);
                }
                catch { return false; }
            });

            if (words.Count == 0) { Diag.Warn("Zone registration: no text on the page matches the " + (hasTemplate && hasDict ? "template and dictionary" : (hasTemplate ? "template" : "dictionary")) + " of field " + field.Name + "; zones are not adjusted."); }
            return words;
        }
        #endregion

        #region OCR Matching Functions

        /// <summary>
        /// Takes an OCR template and returns it with every %TOKEN% replaced by its regular expression.
        /// </summary>
        /// <remarks>
        /// Exposed so a script host can validate a template the user has typed, using the same
        /// token table the engine matches with.
        /// </remarks>
        public string ReplaceDefaultTemplates(string sTemplate)
        {
            return OCREdit.OCRMatch.ReplaceDefaultTemplates(sTemplate);
        }

        public string SearchTemplate(string text, int fieldNum)
        {
            if (!_activated) { return string.Empty; }
            var field = JobSettings.ConfigFile.Job.Index.FieldList[fieldNum];
            var template = field.Template;
            if (string.IsNullOrEmpty(field.Template) && JobSettings.ConfigFile.Job.Ocr.OcrEngine == 7) { template = "%AWS%|LINETABLE"; }
            try
            {
                // Handle runtime template placeholders to improve searching for fields with no single fixed regex pattern
                // %FIELD#% == value of previous field numbered #
                if (template.Contains("%FIELD")) {
                    var fieldNum_s = template.StringBetween("%FIELD", "%");
                    var fieldIdx = fieldNum_s.CInt(0);
                    if (fieldIdx > 0 && CurrentFieldValues != null)
                    {
                        template = Simple.FileFunctions.Strings.ReplaceFirst(template, "%FIELD" + fieldNum_s + "%", CurrentFieldValues[fieldIdx - 1]);
                    }
                    else
                    {
                        template = Simple.FileFunctions.Strings.ReplaceFirst(template, "%FIELD" + fieldNum_s + "%", "");
                    }
                }
                // Key-value templates change the field's stored strip flags, and that change stays
                // for later calls.
                if (OCREdit.OCRMatch.IsKeyValueTemplate(template)) { field.OcrStripFixedFront = false; field.OcrStripFixedEnd = false; }
            }
            catch { }   // We don't need it if there's any error here           
            return OCREdit.OCRMatch.SearchTemplate(text, template, field.OcrStripFixedFront, field.OcrStripFixedEnd, JobSettings.ConfigFile.Job.Advanced.UseRegex, field.TemplateSeparator);
        }

        public string SearchTemplate(string text, string template, bool bStripCharsBeforeVars = false, bool bStripCharsAfterVars = false, bool bUseRegex = false, string separator = "", bool exactMatch = false)
        {
            return OCREdit.OCRMatch.SearchTemplate(text, template, bStripCharsBeforeVars, bStripCharsAfterVars, bUseRegex, separator, exactMatch);
        }

        public string SearchDict(string result, int fieldNum)
        {
            if (!_activated) { return string.Empty; }
            var f = JobSettings.ConfigFile.Job.Index.FieldList[fieldNum];
            var isBarCode = f.Type == FieldType.Barcode.ToString();
            LoadDict(f);
            return f.DictMatcher.SearchDict(result, JobSettings.ConfigFile.Job.Ocr.OcrDictSeparator, f.DictError, JobSettings.ConfigFile.Job.Ocr.OcrFieldLength, isBarCode, isBarCode);
        }

        private void LoadDict(Settings.IndexField field)
        {
            // A dictionary is loaded once per field object. Reloading settings builds new fields,
            // which load again.
            if (!field.DictMatcher.DictLoaded)
            {
                //Values stored with the job are used directly - a lot faster than opening the file
                if (field.DictStore && field.DictValues.Count > 0) {
                    List<string> values = new List<string>(field.DictValues);
                    if (JobSettings.ConfigFile.Job.Search.SortLists) { values.Sort(); }
                    field.DictMatcher.OCRDict = values.ToArray();
                } else
                {
                    field.DictMatcher.LoadDict(field.DictFile, JobSettings.ConfigFile.Job.Database.DataSource, JobSettings.ConfigFile.Job.Autofill.MatchSource, JobSettings.ConfigFile.Job.Database.DataTable, JobSettings.ConfigFile.Job.Autofill.MatchTable, UserName, UserPassword, ConfigFile);
                }
            }
        }

        /// <summary>
        /// Returns the OCR Dictionary information as an array, regardless of source
        /// </summary>
        public string[] GetDict(int fieldNum)
        {
            if (JobSettings != null)
            {
                var field = JobSettings.ConfigFile.Job.Index.FieldList[fieldNum];
                LoadDict(field);
                return field.DictMatcher.OCRDict;
            }
            return null;
        }
        /// <summary>
        /// Fills fields the OCR pass left empty, first from the key value pairs cached beside the page, then with one
        /// call to the configured LLM for the rest. Returns name, value pairs in the order the names were asked for.
        /// </summary>
        public string[] CompleteFieldsWithLlm(string SourceFile, string MissingFieldNames)
        {
            if (JobSettings == null || string.IsNullOrWhiteSpace(MissingFieldNames)) { return new string[0]; }
            // Names arrive separated by the unit separator U+001F. Blank names are dropped.
            var wanted = MissingFieldNames.Split(new char[] { '\u001F' }).Select(f => f.Trim()).Where(f => f.Length > 0).ToList();
            if (wanted.Count == 0) { return new string[0]; }
            try
            {
                var pairs = ReadCachedKeyValuePairs(SourceFile);
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var stillMissing = new List<string>();
                //The key value pairs the first pass found are already here - no need to ask the model twice
                foreach (var name in wanted)
                {
                    string found;
                    // Names are compared after collapsing whitespace and ignoring case, so
                    // "Invoice  No" matches "invoice no".
                    if (pairs.TryGetValue(NormalizeFieldName(name), out found) && !string.IsNullOrEmpty(found)) { values[name] = found; }
                    else { stillMissing.Add(name); }
                }
                if (stillMissing.Count > 0 && pairs.Count > 0) { fc.ProcLog.Append("Fill missing fields with LLM: " + stillMissing.Count + " of " + wanted.Count + " requested field(s) not found in the cached KEY-VALUE PAIRS from the first pass - requested: [" + string.Join("; ", stillMissing) + "]; cached keys were: [" + string.Join("; ", pairs.Keys) + "]", "OCR", DiagLevel.Warn); }
                if (stillMissing.Count > 0)
                {
                    var host = new Simple.ImageEdit.FileClient();
                    var task = Simple.OCRLlm.LlmFieldExtractor.ExtractAsync(SourceFile, OCRLanguage, JobSettings, host, null, stillMissing);
                    while (!task.IsCompleted)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        Thread.Sleep(15);
                    }
                    var outcome = task.GetAwaiter().GetResult();
                    //Writes the page text the model returned to the text sidecar, adding this pass's token usage to any already recorded there.
                    if (!string.IsNullOrWhiteSpace(outcome.PageText))
                    {
                        try
                        {
                            var sidecarPath = Simple.FileFunctions.FileTypes.SetType(SourceFile, "txt");
                            ReadCachedTokenUsage(sidecarPath, out int existingPrompt, out int existingCompletion);
                            // Token counts from earlier passes are added to this pass's counts, so
                            // the sidecar holds the running total.
                            var combinedPrompt = existingPrompt + outcome.PromptTokens;
                            var combinedCompletion = existingCompletion + outcome.CompletionTokens;
                            var sidecarText = outcome.PageText;
                            if (combinedPrompt > 0 || combinedCompletion > 0) { sidecarText += Environment.NewLine + Environment.NewLine + "TOKEN USAGE" + Environment.NewLine + Environment.NewLine + "Prompt Tokens: " + combinedPrompt + Environment.NewLine + "Completion Tokens: " + combinedCompletion; }
                            System.IO.File.WriteAllText(sidecarPath, sidecarText);
                        }
                        catch (Exception ex) { fc.ProcLog.Append("Could not write LLM page text to sidecar: " + Simple.FileFunctions.Strings.ExMessage(ex, " - "), "OCR", DiagLevel.Warn); }
                    }
                    //Parse the model's table once, so each table field is matched from it.
                    var tableFieldsWanted = JobSettings.ConfigFile.Job.Index.FieldList.Where(f => f.Type == FieldType.Table.ToString() && stillMissing.Contains(f.Name, StringComparer.OrdinalIgnoreCase)).ToList();
                    if (tableFieldsWanted.Count > 0 && !string.IsNullOrEmpty(outcome.TableCsv))
                    {
                        // The model's table CSV is wrapped in the markers GetMatchingTable parses,
                        // and cached once for every table field below.
                        GetMatchingTable(0, "\n" + outcome.TableCsv + "\nPAGE TEXT");
                    }
                    var outcomeByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    // When the model returns a name twice, the first value wins.
                    foreach (var pair in outcome.Fields) { var key = NormalizeFieldName(pair.Key); if (!outcomeByName.ContainsKey(key)) { outcomeByName[key] = pair.Value; } }
                    foreach (var name in stillMissing)
                    {
                        var tableField = tableFieldsWanted.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                        string found = null;
                        if (tableField != null) { found = GetMatchingTable(tableField.Number - 1, string.Empty); }
                        else { outcomeByName.TryGetValue(NormalizeFieldName(name), out found); }
                        values[name] = found ?? string.Empty;
                    }
                }
                // The result is flat name/value pairs in request order, with empty strings for
                // misses. For example: ["Invoice","123","Date",""].
                var returnPairs = new List<string>();
                foreach (var name in wanted)
                {
                    string value;
                    values.TryGetValue(name, out value);
                    returnPairs.Add(name);
                    returnPairs.Add(value ?? string.Empty);
                }
                return returnPairs.ToArray();
            }
            catch (Exception ex)
            {
                var m = "CompleteFieldsWithLlm error: " + Simple.FileFunctions.Strings.ExMessage(ex, " - ");
                fc.ProcLog.Append(m, "OCR", DiagLevel.Error);
                return new string[0];
            }
        }

        /// <summary>
        /// The key value pairs cached in the "KEY-VALUE PAIRS" block of this page's text sidecar,
        /// keyed by normalized field name. Returns an empty dictionary when there is no sidecar,
        /// or none of its pairs are usable.
        /// </summary>
        private static Dictionary<string, string> ReadCachedKeyValuePairs(string sourceFile)
        {
            var pairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var sidecarPath = Simple.FileFunctions.FileTypes.SetType(sourceFile, "txt");
            if (!System.IO.File.Exists(sidecarPath)) { return pairs; }
            string[] lines;
            try { lines = System.IO.File.ReadAllLines(sidecarPath); } catch { return pairs; }
            var inBlock = false;
            foreach (var line in lines)
            {
                if (!inBlock)
                {
                    if (line.Trim() == "KEY-VALUE PAIRS") { inBlock = true; }
                    continue;
                }
                // Blank lines before the first pair are skipped. A blank line after pairs ends the
                // block.
                if (line.Length == 0) { if (pairs.Count > 0) { break; } continue; }
                var sep = line.IndexOf('~');
                // The first line without "~" also ends the block.
                if (sep < 0) { break; } //Not a key value pair line - the block has ended
                var name = NormalizeFieldName(line.Substring(0, sep));
                var val = line.Substring(sep + 1).Trim();
                // A later duplicate key replaces the earlier one.
                if (name.Length > 0) { pairs[name] = val; }
            }
            return pairs;
        }

        /// <summary>Reads the prompt and completion token counts recorded in a sidecar, or 0 when there are none.</summary>
        private static void ReadCachedTokenUsage(string sidecarPath, out int promptTokens, out int completionTokens) {
            promptTokens = 0; completionTokens = 0;
            if (!System.IO.File.Exists(sidecarPath)) return; //No sidecar - nothing to carry forward, not an error
            string[] lines;
            try { lines = System.IO.File.ReadAllLines(sidecarPath); } catch { return; //An unreadable/locked sidecar just means this pass's tokens replace it instead of being added on top
                }
            foreach (var line in lines) {
                // A line that does not parse sets that count to 0.
                if (line.StartsWith("Prompt Tokens:", StringComparison.OrdinalIgnoreCase)) { int.TryParse(line.Substring("Prompt Tokens:".Length).Trim(), out promptTokens); } else if (line.StartsWith("Completion Tokens:", StringComparison.OrdinalIgnoreCase)) { int.TryParse(line.Substring("Completion Tokens:".Length).Trim(), out completionTokens); }
            }
        }
        private static string NormalizeFieldName(string name) { return System.Text.RegularExpressions.Regex.Replace((name ?? "").Trim(), @"\s+", " "); } //Collapses internal whitespace

        /// <summary>
        /// Clears the cached LLM prompts, so the next request asks the model again.
        /// </summary>
        public void ClearLlmPromptCache() {
            Simple.OCRLlm.LlmFieldExtractor.ClearPromptCache();
        }

        public string TrimChars(string text, string stripChars, string replaceChar = "")
        {
            if (!string.IsNullOrEmpty(stripChars))
            {
                return Simple.FileFunctions.Strings.TrimChars(text,stripChars, replaceChar);
            }
            return text;
        }

        public string TrimCharsField(string text, int fieldNum)
        {
            if (JobSettings == null) { return text; }
            var f = JobSettings.ConfigFile.Job.Index.FieldList[fieldNum];
            if (!string.IsNullOrEmpty(f.OcrStrip))
            {
                return Simple.FileFunctions.Strings.TrimChars(text, f.OcrStrip, f.OcrReplace);
            }
            return text;
        }

        public string TrimSpaces(string text, int trimType = -1, string replaceChar = "")
        {
            if (trimType < 0)
            {
                if (JobSettings != null) { trimType = JobSettings.ConfigFile.Job.Advanced.SpaceTrimType; }
                else { return text; }
            }
            return Simple.FileFunctions.Strings.TrimSpace(text, trimType, replaceChar);
        }

        public bool TextFileEmpty(string text)
        {
            //The calling library gives back %LF%%TAB% instead of actual carriage returns, so we need to trim those too
            return string.IsNullOrWhiteSpace(TrimChars(text, "%LF%%TAB%%12% " + JobSettings.ConfigFile.Job.Advanced.PageBreak).Replace(" ", ""));
        }

        private string ZoneString()
        {
            var zoneString = string.Empty;
            foreach (var cField in JobSettings.ConfigFile.Job.Index.FieldList)
            {
                if (cField.Type == FieldType.OCR.ToString() && cField.OcrUseFullPage == 0)
                {
                    // Zones are "x,y,w,h" joined by "|", only for OCR fields that do not use the
                    // full page. For example: "10,20,300,50|10,90,300,50".
                    zoneString += "|" + cField.ZoneX.ToString() + "," + cField.ZoneY.ToString() + "," + cField.ZoneW.ToString() + "," + cField.ZoneH.ToString();
                }
            }
            if (!string.IsNullOrEmpty(zoneString)) { zoneString = zoneString.Substring(1); }
            return zoneString;
        }
        #endregion
        #endregion

        /// <summary>
        /// Id 0 means no process has been started yet. It always reads as not running.
        /// </summary>
        private bool ProcessExists(int id)
        {
            if (id == 0) { return false; }
            return Process.GetProcesses().Any(x => x.Id == id);
        }

        private void ProcessKill(int id)
        {
            foreach (var Proc in Process.GetProcesses())
            { if (Proc.Id == id) { Proc.Kill(); break; } }
        }
        #region Misc File Operations

        public void BurnAnnotations(string FileName, bool AddDemo){
            if (JobSettings != null) { fc.SetPDFResolution(JobSettings.ConfigFile.Job.Advanced.PdfX, JobSettings.ConfigFile.Job.Advanced.PdfY); }
            fc.BurnAnnotations(FileName, AddDemo);
        }

        public void ImprintImage(string FileName, int StartPage, int EndPage, string Imprint) {
            if (!_activated) { return; }
            var imprintSettings = JobSettings.ConfigFile.Job.Imprint;
            fc.SetPDFResolution(JobSettings.ConfigFile.Job.Advanced.PdfX, JobSettings.ConfigFile.Job.Advanced.PdfY);

            if (imprintSettings.ImprintQrCode) {
                ImprintQrCode(FileName, StartPage, EndPage, imprintSettings);
                return;
            }

            Imprint = Imprint.ReplaceDefaultSpecialFolders(JobSettings.ConfigFilePath);
            fc.ImprintImage(FileName, Imprint, StartPage, EndPage, new System.Drawing.Point(imprintSettings.ImprintX, imprintSettings.ImprintY), imprintSettings.ImprintFontSize, imprintSettings.ImprintFont, imprintSettings.ImprintBottomRight, imprintSettings.ImprintPageLength, imprintSettings.ImprintSeparator, false, imprintSettings.ImprintAnnotation, imprintSettings.ImprintPage, false, false, imprintSettings.ImprintOpacity / 255.0, imprintSettings.ImprintRotation);
        }

        /// <summary>
        /// Stamps the current document's index values onto each page as a QR code, using the
        /// imprint's position, size and page rules. The code is rendered to a temporary image -
        /// sized by the imprint font size - and stamped through the same imprint call the text
        /// imprint uses. The temporary file is deleted again whatever the outcome.
        /// </summary>
        private void ImprintQrCode(string FileName, int StartPage, int EndPage, Settings.Imprint set) {
            var qrData = BuildImprintQrData();
            var qrPath = QrCodeWriter.Write(qrData, set.ImprintFontSize);
            // A QR image that could not be made means nothing is stamped.
            if (qrPath == null) { return; }
            try {
                fc.ImprintImage(FileName, qrPath, StartPage, EndPage, new System.Drawing.Point(set.ImprintX, set.ImprintY), set.ImprintFontSize, set.ImprintFont, set.ImprintBottomRight, 0, set.ImprintSeparator, false, false, false, false, false, 1.0, 0);
            }
            finally { Simple.FileFunctions.Files.Delete(qrPath, true, false, 2000); }
        }

        /// <summary>
        /// The batch's field values joined by the configured column delimiter - the same values the
        /// index and log files already carry - so a scan of the QR code can be matched back to the
        /// records of the batch it was taken from.
        /// </summary>
        private string BuildImprintQrData() {
            var values = ImprintIndexValues;
            if (string.IsNullOrEmpty(values)) { return string.Empty; }
            var delimiter = JobSettings.ConfigFile.Job.Log.ColumnDelimiter;
            if (string.Equals(delimiter, "TAB", StringComparison.OrdinalIgnoreCase)) { delimiter = "\t"; }
            // Values come in separated by "|" and are joined with the log's column delimiter.
            // "TAB" stands for a tab character.
            return string.Join(delimiter, values.Split('|'));
        }

        #endregion

        #region Misc Host Operations

        /// <summary>
        /// Routes one line to the diagnostic log. The level is an int so hosts that reference
        /// the exported type library can pass it without a reference to the enum.
        /// </summary>
        /// <param name="Level">1 Error, 2 Warn, 3 Info (default), 4 Debug.</param>
        public void DebugOut(string Message, int Level)
        {
            Diag.Write(Message, ToDiagLevel(Level));
        }

        /// <summary>Character encoding used for the diagnostic log: 1 = Unicode, anything else = system default code page.</summary>
        public int LogCharset
        {
            // Any positive value selects Unicode, and 0 or less the system code page.
            set { Diag.Encoding = (value > 0) ? System.Text.Encoding.Unicode : System.Text.Encoding.Default; }
        }

        /// <summary>
        /// Whether every feature the loaded job enables is included in the license.
        /// </summary>
        public bool JobFeaturesLicensed
        {
            get { return _unlicensedJobFeatures.Length == 0; }
        }

        /// <summary>The unlicensed features, separated by commas - empty when everything is licensed.</summary>
        public string UnlicensedJobFeatures
        {
            get { return _unlicensedJobFeatures; }
        }

        /// <summary>
        /// Looks at the loaded job for export features the installed license does not include.
        /// Logged, and shown to the user unless this is an unattended run.
        /// </summary>
        private void AuditJobFeatures()
        {
            _unlicensedJobFeatures = string.Empty;
            try
            {
                if (JobSettings == null) { return; }
                var job = JobSettings.ConfigFile.Job;
                var missing = new List<string>();
                if (job.Batch.EnableExport)
                {
                    // Features are checked only when the job exports.
                    if ((Settings.UploadMode)job.Advanced.UploadMode == Settings.UploadMode.SharePoint && !SharePointLicensed) { missing.Add("SharePoint upload"); }
                    if (job.Advanced.UseCustomExport && !ProLicensed) { missing.Add("Web Upload / Custom Export"); }
                }
                if (missing.Count == 0) { return; }
                _unlicensedJobFeatures = string.Join(", ", missing.ToArray());
                var host = Reg32.GetOEMName("JalnoNix");
                var message = "This job uses " + _unlicensedJobFeatures + ", which this installation's " + host + " license does not include.";
                // Unattended runs are logged only, with no message box.
                if (_unattended)
                {
                    Diag.Error(message + " The job will not be processed. Contact your reseller to add the feature, or edit the job to remove it.");
                    return;
                }
                Diag.Error(message);
                ShowUnlicensedJobWarning(message);
            }
            catch (Exception ex) { _unlicensedJobFeatures = string.Empty; Diag.Warn("Could not check the job's features against the license: " + ex.Message); }
        }

        /// <summary>
        /// Tells the user which parts of the loaded job will not work.
        /// </summary>
        private void ShowUnlicensedJobWarning(string detail)
        {
            try
            {
                var host = Reg32.GetOEMName("JalnoNix");
                var message = detail + Environment.NewLine + Environment.NewLine + "The job will open, but that part of it will not work. Contact your reseller to add the feature, or edit the job to remove it.";
                if (ParentHwnd != 0)
                {
                    System.Windows.Forms.MessageBox.Show(System.Windows.Forms.NativeWindow.FromHandle(new IntPtr(ParentHwnd)), message, host, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(message, host, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex) { Diag.Warn("Could not show the unlicensed-feature warning: " + ex.Message); }
        }

        /// <summary>
        /// Opens the channel used to start a procedure inside an already-running host.
        /// <see cref="JobHandoffPending"/> tells the host a request is waiting; the host then calls
        /// <see cref="JobHandoffTake"/>, runs what it gets, and reports with
        /// <see cref="JobHandoffReport"/>. Returns whether this process claimed the channel.
        /// </summary>
        public bool JobHandoffStart()
        {
            try { return JobHandoffServer.Start().Claimed; }
            catch (Exception ex) { Diag.Warn("Job handoff could not start: " + ex.Message); return false; }
        }

        /// <summary>Whether this process holds the handoff channel.</summary>
        public bool JobHandoffClaimed
        {
            get { var server = JobHandoffServer.Current; return server != null && server.Claimed; }
        }

        /// <summary>
        /// Whether a request is waiting for the host. The host polls this rather than being called back.
        /// </summary>
        public bool JobHandoffPending
        {
            get { var server = JobHandoffServer.Current; return server != null && server.HasPendingRequest; }
        }

        /// <summary>
        /// The waiting request as name=value tokens - or an empty string when nothing is waiting.
        /// </summary>
        public string JobHandoffTake(bool HostFree)
        {
            var server = JobHandoffServer.Current;
            return server != null ? server.TakeRequest(HostFree) : string.Empty;
        }

        /// <summary>
        /// Reports how the procedure handed to this host ended - 0 succeeded, 1 failed, 2 is
        /// still going. Returns whether the waiter was still listening.
        /// </summary>
        public bool JobHandoffReport(int Result)
        {
            var server = JobHandoffServer.Current;
            return server != null && server.Report(Result);
        }

        /// <summary>
        /// Tokens an LLM pass used on a document, read back from its text sidecar. Returns 0 when
        /// there is no sidecar or no token usage in it.
        /// </summary>
        public int LlmTokenCount(string SourceFile)
        {
            if (string.IsNullOrEmpty(SourceFile)) { return 0; }
            var sidecarPath = Simple.FileFunctions.FileTypes.SetType(SourceFile, "txt");
            int promptTokens, completionTokens;
            ReadCachedTokenUsage(sidecarPath, out promptTokens, out completionTokens);
            return promptTokens + completionTokens;
        }

        /// <summary>
        /// Tells the diagnostic log that this process runs as a service.
        /// </summary>
        public bool LogRunningAsService
        {
            set { Diag.RunningAsService = value; }
        }

        /// <summary>
        /// The diagnostic log's level, so a host can change what reaches the log.
        /// </summary>
        public int LogLevel
        {
            set { Diag.SetLevel(value); }
        }

        /// <summary>
        /// The part of a text around a match, for a log. <paramref name="ContextLines"/> is how many
        /// lines to include on either side of the matching line.
        /// </summary>
        public string LogExcerpt(string Text, string Match, int ContextLines)
        {
            return Simple.FileFunctions.Strings.ExcerptAround(Text, Match, ContextLines);
        }

        /// <summary>
        /// Whether an ISIS image scanner driver is installed.
        /// </summary>
        public bool IsisInstalled
        {
            get { return InstallCapabilities.IsisInstalled; }
        }

        /// <summary>
        /// Whether this is a per-user installation.
        /// </summary>
        public bool IsPerUserInstall
        {
            get { return InstallCapabilities.IsPerUserInstall; }
        }

        /// <summary>
        /// A connection string with its secrets removed, for logging.
        /// </summary>
        public string RedactConnectionString(string ConnectionString)
        {
            return ConnectionSecrets.Redact(ConnectionString);
        }

        /// <summary>
        /// The file to use for matching zones to text - the document itself when it is a PDF
        /// with a text layer, or a PDF of the same name beside it that has one, or nothing.
        /// </summary>
        public string ZoneTextSource(string SourceFile)
        {
            try
            {
                if (JobSettings == null || !JobSettings.ConfigFile.Job.Ocr.MatchZonesToText) { return string.Empty; }
                if (string.IsNullOrEmpty(SourceFile)) { return string.Empty; }
                var client = new Simple.ImageEdit.FileClient();
                if (Simple.FileFunctions.FileTypes.IsPDF(SourceFile) && client.HasTextLayer(SourceFile)) { return SourceFile; }
                var candidate = Simple.FileFunctions.FileTypes.SetType(SourceFile, "pdf");
                if (!string.Equals(candidate, SourceFile, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(candidate) && client.HasTextLayer(candidate)) { return candidate; }
                return string.Empty;
            }
            catch (Exception ex) { Diag.Warn("Could not check for a zone text source beside " + SourceFile + ": " + Simple.FileFunctions.Strings.ExMessage(ex, " - ")); return string.Empty; }
        }

        /// <summary>
        /// Finds the text on a page that lies where a zone is or near it, for OCR's zone
        /// matching. <paramref name="X"/> to <paramref name="H"/> are the zone itself.
        /// </summary>
        public string MatchZoneToText(string SourceFile, int Page, int X, int Y, int W, int H)
        {
            try
            {
                var xres = 200;
                var yres = 200;
                if (JobSettings != null)
                {
                    xres = JobSettings.ConfigFile.Job.Advanced.PdfX;
                    yres = JobSettings.ConfigFile.Job.Advanced.PdfY;
                }
                return new Simple.ImageEdit.FileClient().MatchZoneToText(SourceFile, Page, X, Y, W, H, xres, yres);
            }
            catch (Exception ex) { Diag.Warn("Could not match zone to text in " + SourceFile + ": " + Simple.FileFunctions.Strings.ExMessage(ex, " - ")); return string.Empty; }
        }

        /// <summary>
        /// Which cloud text engine a job is configured to use, as "provider - model" for a log -
        /// or an empty string when the job does not use one.
        /// </summary>
        public string CloudOcrEngineName()
        {
            try
            {
                if (JobSettings == null) { return string.Empty; }
                var ocr = JobSettings.ConfigFile.Job.Ocr;
                var provider = ocr.CloudProvider ?? string.Empty;
                var model = ocr.CloudModel ?? string.Empty;
                if (provider.Length == 0) { return string.Empty; }
                return model.Length == 0 ? provider : provider + " - " + model;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Unzips every archive in a folder. Returns an error message, or an empty string when
        /// nothing failed.
        /// </summary>
        public string ExtractZipFiles(string Folder, bool Recurse)
        {
            try { return ZipExtract.ExtractFolder(Folder, Recurse, true); }
            catch (Exception ex) { Diag.Error("Unable to extract archives in " + Folder, ex); return ex.Message; }
        }

        public string LastMatchedTemplate { get { return OCREdit.OCRMatch.LastMatchedTemplate ?? string.Empty; } }

        #region Private Functions
        /// <summary>
        /// Converts the host's int level into a DiagLevel. Anything outside 1-4 falls back to
        /// the default, Info.
        /// </summary>
        private static DiagLevel ToDiagLevel(int level)
        {
            // Levels outside 1 to 4, such as 0 or 5, are logged as Info.
            return (level >= 1 && level <= 4) ? (DiagLevel)level : DiagLevel.Info;
        }

        /// <summary>
        /// Writes one document's index values to .DAT and .OPT load files.
        /// </summary>
        public void CreateDatAndOpt(ref string[] fieldValues, ref string[] fieldNames, string prefix, int startingImageKey, int pageCount, string datPath, string imageRoot)
        {
            var loadFile = new ConcordanceLoadFile();
            if (JobSettings != null && JobSettings.ConfigFile != null)
            {
                loadFile.Encoding = JobSettings.ConfigFile.Job.Log.LogEncoding;
            }
            loadFile.WriteDocument(fieldNames, fieldValues, prefix, startingImageKey, pageCount, datPath, imageRoot);
            if (!string.IsNullOrEmpty(loadFile.ErrorMessage)) { ErrorMessage = loadFile.ErrorMessage; }
        }

        /// <summary>
        /// Updates an existing record in the index (Target) database with the full OCR text
        /// (and page count, when configured) of the image it names.
        /// </summary>
        public int UpdateText(string fileName, string fullText)
        {
            var setting = JobSettings.ConfigFile.Job.Database;
            var matches = new System.Collections.Generic.Dictionary<string, object>();
            var updates = new System.Collections.Generic.Dictionary<string, object>();

            matches.Add(setting.ImageField, fileName);
            updates.Add(setting.FullTextField, fullText);

            if (!string.IsNullOrEmpty(setting.PageCountField))
            {
                // The name is taken relative to the batch output folder, even when it starts with a separator.
                var imagePath = Path.Combine(JobSettings.ConfigFile.Job.Batch.Output.ReplaceDefaultSpecialFolders(JobSettings.ConfigFilePath), fileName.TrimStart('\\', '/'));
                updates.Add(setting.PageCountField, (object)fc.GetPageCount(imagePath));
            }

            return Simple.FileFunctions.Database.UpdateMatchingRecords(setting.DataSource, setting.DataTable, matches, updates);
        }

        #endregion
        #endregion

        #region Properties
        public string ConfigFile
        {
            get { return _ConfigFile; }
            set { _ConfigFile = value; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public string LogFile
        {
            get { return fc.LogFile; }
            set { fc.LogSegment = string.Empty; fc.LogFile = value; }
        }

        public int FileNumberLength
        {
            get { return fc.FileNumberLength; }
            set { fc.FileNumberLength = value; }
        }

        public bool NumberFirstFile
        {
            get { return fc.NumberFirstFile; }
            set { fc.NumberFirstFile = value; }
        }

        public string FileSeparator
        {
            get { return fc.FileSeparator; }
            set { fc.FileSeparator = value; }
        }

        public bool EnableBarcode { get; set; }

        public bool EnableOCR { get; set; }

        public bool EnableISIS { get; set; }
        
        public string GetLogPath(int logType, string fieldValue, DateTime batchTime, string user="", string filename="")
        {
            if (JobSettings == null) { return string.Empty; }
            return JobSettings.GetLogPath((Settings.LogType)logType, fieldValue, batchTime, user, filename);
        }
        #endregion

        #region File Management
        /// <summary>
        /// The UI to create and modify the job files that control OCR Indexing job setup.
        /// </summary>
        /// <param name="fileName">The job file to be edited. If this is empty it creates a new file</param>
        /// <param name="DialogMode">True if this is a dialog that must be closed to continue, false if leaving it open is allowed while host environment is active</param>
        public void ShowWizard(string fileName, bool DialogMode)
        {
            // One-shot hand-off from host: where the user last browsed to, so the wizard's
            // folder picker can open there. Cleared after use so a later ShowWizard call can't
            // inherit a stale folder.
            var startFolder = _wizardStartFolder;
            // The start folder is cleared before the activation check, so it is used at most once
            // even when the wizard does not open.
            _wizardStartFolder = string.Empty;
            if (!_activated) { return; }
            ConfigFile = fileName;
            Settings.Wizard.SettingsWizard settingsForm;
            if (!string.IsNullOrEmpty(fileName)) { settingsForm = new Simple.Settings.Wizard.SettingsWizard(fileName, this.UserName, this.UserPassword); }
            else { settingsForm = new Simple.Settings.Wizard.SettingsWizard(string.Empty, this.UserName, this.UserPassword); }
            settingsForm.ServerMode = this.ServerMode;
            settingsForm.ProLicensed = this.ProLicensed;
            settingsForm.EmailLicensed = this.EmailLicensed;
            settingsForm.SharePointLicensed = this.SharePointLicensed;
            settingsForm.IsisLicensed = this.IsisLicensed;
            settingsForm.InitialFolder = startFolder;
            if (ParentHwnd != 0) { new System.Windows.Interop.WindowInteropHelper(settingsForm) { Owner = new IntPtr(ParentHwnd) }; }
            if (DialogMode)
            {
                settingsForm.ShowDialog();
                // A cancelled modal wizard leaves no saved file, and the previous settings stay
                // loaded.
                if (File.Exists(settingsForm.SavedConfigFile)) { ConfigFile = settingsForm.SavedConfigFile; }
                else { return; }
            }
            else { settingsForm.Show(); }
            // A modeless wizard loads the current file straight away, not when the user saves.
            if (File.Exists(ConfigFile)) { LoadSettings(ConfigFile); }
        }

        public string LoadSettings(string filename)
        {
            if (!_activated) { return string.Empty; }
            try
            {
                ConfigFile = filename;
                // The settings object is reused across loads, and the job is read into it.
                if (JobSettings == null) { JobSettings = new Simple.Settings.UserSettings(); }
                JobSettings.OpenConfigFile(filename);
                // The cached engines are dropped so each is rebuilt from the new job's settings on
                // next use. The file client starts afresh too, with the log and naming values the
                // host set on the old one.
                _imgOCR = null;
                _bcEdit = null;
                var hostClient = _fc;
                _fc = null;
                if (hostClient != null)
                {
                    fc.ProcLog = hostClient.ProcLog;
                    fc.FileNumberLength = hostClient.FileNumberLength;
                    fc.NumberFirstFile = hostClient.NumberFirstFile;
                    fc.FileSeparator = hostClient.FileSeparator;
                    fc.PdfPassword = hostClient.PdfPassword;
                }
                Simple.OCRLlm.LlmFieldExtractor.ClearPromptCache();
                JobSettings.ServerMode = ServerMode;
                JobSettings.ProLicensed = ProLicensed;
                JobSettings.EmailLicensed = EmailLicensed;
                JobSettings.SharePointLicensed = SharePointLicensed;
                // This runs after the licence flags are copied, so the audit uses the current
                // flags.
                AuditJobFeatures();
                var language = JobSettings.ConfigFile.Job.Advanced.OcrLanguageMulti;
                if (string.IsNullOrWhiteSpace(language)) { language = JobSettings.ConfigFile.Job.Advanced.OcrLanguage; }
                OCRLanguage = language;
                // Pre-load any dictionary files, for any fields that have dictionaries
                foreach (var field in JobSettings.ConfigFile.Job.Index.FieldList)
                {
                    if (!string.IsNullOrEmpty(field.DictFile))
                    {
                        try { LoadDict(field); }
                        catch (Exception ex) { Diag.Warn("Error loading OCR dictionary for field " + field.Name + ": " + ex.Message); }
                    }
                }
                return string.Empty;
            }
            catch (Exception ex) { return ex.Message; }
        }

        public string SaveSettings(string filename, bool DialogMode)
        {
            try
            {
                ConfigFile = filename;
                JobSettings.SaveConfigFile(filename, DialogMode);
                ConfigFile = JobSettings.ConfigFilePath;
                return ConfigFile;
            }
            catch (Exception ex) { return ex.Message; }
        }
        #endregion

        #region Settings
        public void SetSetting(string SettingName, string Value)
        {
            try
            {
                switch (SettingName)
                {
                    case "SERVER_PAGES":
                        int pageInt = Value.CInt();
                        reg.AddPages(pageInt);
                        break;
                    case "PROGRAM_VERSION":
                        reg.ProgramVersion = Value;
                        break;
                    case "ACTIVATION":
                        reg.Show(true);
                        break;
                    case "CONCURRENT":
                        reg.ConcurrentShutDown();
                        break;
                    default:
                        if (JobSettings != null)
                        {
                            int fieldNumber = -1;
                            // A purely numeric name means a field number. The value is then
                            // "page|x|y|w|h" with an optional table template.
                            if (Int32.TryParse(SettingName, out fieldNumber)) { SettingName = "FIELD"; }
                            switch (SettingName)
                            {
                            case "ENABLE_ISIS":
                                JobSettings.ConfigFile.Job.Scan.EnableIsis = Boolean.Parse(Value);
                                break;
                            case "ISIS_SCAN_SETTINGS":
                                JobSettings.ConfigFile.Job.Isis.IsisScanSettings = Value;
                                break;
                            case "SHOW_SETTINGS":
                                JobSettings.ConfigFile.Job.Scan.ShowSettings = Boolean.Parse(Value);
                                break;
                            case "SHOW_PROMPT":
                                JobSettings.ConfigFile.Job.Scan.ShowPrompt = Boolean.Parse(Value);
                                break;
                            case "IMPRINT_XY":
                                var vals = Value.Split('|');
                                JobSettings.ConfigFile.Job.Imprint.ImprintX = Int32.Parse(vals[0]);
                                JobSettings.ConfigFile.Job.Imprint.ImprintY = Int32.Parse(vals[1]);
                                break;
                            case "FILE_VIEWER":
                                JobSettings.ConfigFile.Job.Search.FileViewer = Int32.Parse(Value);
                                break;
                            case "ZOOM_LOCK":
                                JobSettings.ConfigFile.Job.Advanced.EnableZoom = Boolean.Parse(Value);
                                break;
                            case "AUTONUMBER_SEED":

                                foreach (var f in JobSettings.ConfigFile.Job.Index.FieldList)
                                {
                                    if (f.Type == FieldType.AutoNum.ToString())
                                    {
                                        f.Template = Value;
                                        break;
                                    }
                                }
                                break;
                            case "WINDOW_LAYOUT":
                                // The layout is kept as Base64 of the system code page bytes. An
                                // already-encoded value is stored as it is.
                                if (Value.IsBase64String()) { JobSettings.ConfigFile.Job.Search.WindowLayout = Value; }
                                else { JobSettings.ConfigFile.Job.Search.WindowLayout = Convert.ToBase64String(Encoding.Default.GetBytes(Value)); }
                                break;
                            case "FIELD":
                                // The field number is accepted up to MaxFields inclusive.
                                if (fieldNumber >= 0 && fieldNumber <= JobSettings.ConfigFile.Job.Index.MaxFields)
                                {
                                    var field = JobSettings.ConfigFile.Job.Index.FieldList[fieldNumber];
                                    vals = Value.Split('|');
                                    field.OcrPagenum = Int32.Parse(vals[0]);
                                    field.ZoneX = Int32.Parse(vals[1]);
                                    field.ZoneY = Int32.Parse(vals[2]);
                                    field.ZoneW = Int32.Parse(vals[3]);
                                    field.ZoneH = Int32.Parse(vals[4]);
                                    if (field.Type == FieldType.Table.ToString() && vals.Length > 5) { field.Template = vals[5]; }
                                }
                                break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex) { Diag.Warn(string.Format("Exception Setting Setting {0} to value {1}. Error: {2}", SettingName, Value, ex.Message)); }
        }

        public string GetSetting(string SettingName, int FieldNum = 0)
        {
            LicenseType license;
            try
            {
                license = LicenseType.Trial;
                switch (SettingName)
                {
                    case "ENABLE_ISIS":
                        return IsisLicensed.ToString();
                    case "ENABLE_TRIAL":
                        license = reg.CurrentLicense;
                        return (license == LicenseType.Unregistered).ToString();
                    case "ENABLE_OCR":
                        license = reg.CurrentLicense;
                        return (license == LicenseType.Unregistered || license == LicenseType.Editor || license == LicenseType.FineReaderOCR || license == LicenseType.SimpleICR || license == LicenseType.SimpleOCR).ToString();
                    case "ENABLE_BARCODE":
                        return true.ToString();
                    case "ENABLE_SERVER":
                        license = LicenseType.ServerSoftware;
                        return reg.IsActive(ref license).ToString();
                    case "ENABLE_ADVBC":
                        license = LicenseType.AdvancedBarcode;
                        return reg.IsActive(ref license).ToString();
                    case "ENABLE_CLOUD":
                        license = LicenseType.CloudOCR;
                        return reg.IsActive(ref license).ToString();
                    case "ENABLE_EMAIL":
                        license = LicenseType.EmailExport;
                        return reg.IsActive(ref license).ToString();
                    case "ENABLE_SHAREPOINT":
                        return SharePointLicensed.ToString();
                    case "ENABLE_ICR":
                        license = LicenseType.SimpleICR;
                        // Professional ICR counts first. Without it, the answer falls back to the
                        // SimpleOCR licence.
                        if (!reg.IsActive(ref license)) { license = LicenseType.SimpleOCR; }
                        return reg.IsActive(ref license).ToString();
                    case "SERVER_PAGES":
                        long pageCount = reg.AddPages(0);
                        return pageCount.ToString();
                    case "LICENSE_NAME":
                        license = reg.CurrentLicense;
                        return reg.GetLicenseString(ref license);
                    case "CONCURRENT":
                        return reg.ConcurrentMode.ToString();
                    default:
                        if (JobSettings != null)
                        {
                            switch (SettingName)
                            {
                                case "ISIS_SCAN_SETTINGS":
                                    return JobSettings.ConfigFile.Job.Isis.IsisScanSettings;
                                case "SHOW_SETTINGS":
                                    return JobSettings.ConfigFile.Job.Scan.ShowSettings.ToString();
                                case "SHOW_PROMPT":
                                    return JobSettings.ConfigFile.Job.Scan.ShowPrompt.ToString();
                                case "DATA_SOURCE":
                                    return JobSettings.ConfigFile.Job.Database.DataSource;
                                case "MATCH_SOURCE":
                                    return JobSettings.ConfigFile.Job.Autofill.MatchSource;
                                case "PDF_PASSWORD":
                                    return JobSettings.ConfigFile.Job.Search.PdfPasswordValue;
                                case "USES_ICR":
                                    return JobSettings.HasICRField.ToString();
                                case "USES_TABLE":
                                    return JobSettings.HasTableField.ToString();
                                case "LLM_ANALYSIS_MODE":
                                    return JobSettings.ConfigFile.Job.Ocr.LlmAnalysisMode;
                                case "TABLE_HEADER":
                                    return (JobSettings.HasTableField && JobSettings.ConfigFile.Job.Log.LogFieldNames && JobSettings.ConfigFile.Job.Log.ExpandTable).ToString();
                                case "FAST_SAVE_ALL":
                                    return JobSettings.FastSaveAll.ToString();
                                case "FAST_COPY":
                                    return JobSettings.FastCopy.ToString();
                                case "FAST_EXPORT":
                                    return JobSettings.FastExport.ToString();
                                case "MATCH_SEPARATOR":
                                    return JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].TemplateSeparator;
                                case "WINDOW_LAYOUT":
                                    if (JobSettings.ConfigFile.Job.Search.WindowLayout.IsBase64String()) { return Encoding.Default.GetString(Convert.FromBase64String(JobSettings.ConfigFile.Job.Search.WindowLayout)); }
                                    else { return JobSettings.ConfigFile.Job.Search.WindowLayout; }
                                case "FIELD_REDACT":
                                    return JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].RedactMatches.ToString();
                                case "FIELD_ENABLED":
                                    return JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].FieldEnabled.ToString();
                                case "FIELD_HIDDEN":
                                    return JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].FieldHidden.ToString();
                                case "FIELD_HASDICT":
                                    return (JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].UseDictionary.Value && (JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].DictStore || !string.IsNullOrWhiteSpace(JobSettings.ConfigFile.Job.Index.FieldList[FieldNum].DictFile))).ToString();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex) { Diag.Warn(string.Format("Exception Getting Setting {0}. Error: {1}", SettingName, ex.Message)); }
            return string.Empty;
        }

        #endregion

        #region Miscellaneous Functions

        /// <summary>
        /// Encrypts the string using the Advanced Encryption Standard (AES).
        /// </summary>
        /// <param name="data">Unencrypted string</param>
        /// <returns>Encrypted string</returns>
        public string EncryptString(ref string data)
        {
            return EncryptionUtility.EncryptString(ref data);
        }

        /// <summary>
        /// Decrypts a string using the Advanced Encryption Standard (AES).
        /// </summary>
        public string DecryptString(ref string data)
        {
            return EncryptionUtility.DecryptString(ref data);
        }

        public ImageDecoder GetImageDecoder(string FilePath)
        {
            return fc.GetImageDecoder(FilePath);
        }
        public ImageEncoder GetImageEncoder(string FilePath)
        {
            return fc.GetImageEncoder(FilePath);
        }
        public string PdfPassword
        {
            get { return fc.PdfPassword; }
            set { fc.PdfPassword = value; }
        }

        public string OCRLanguage
        {
            get { return _OCRLanguage; }
            // Every change of language is also saved to the registry.
            set { _OCRLanguage = value; Reg32.SetVBSetting(_keyLang, "", _OCRLanguage); }
        }

        public bool FREnabled
        {
            get { return _FREnabled; }
            set { }
        }

        public bool QuickBooksEnabled
        {
            get { return _QuickBooksEnabled; }
            set {}
        }

        public bool CloudOCREnabled
        {
            get { return _CloudOCREnabled; }
            set {}
        }

        public string PasswordBox(string prompt, string defaultValue)
        {
            return fc.PasswordBox(prompt, defaultValue);
        }

        public string StatusMessage(string module, int pages)
        {
            // For example, "OCR" with 1 gives "OCR (1 Page)" and with 3 gives "OCR (3 Pages)".
            if (pages == 1) { return module + " (1 Page)"; }
            return module + " (" + pages.ToString() + " Pages)";
        }

        public string UserPassword
        {
            get { return SecureIt.ToInsecureString(_UserSecPassword); }
            set { _UserSecPassword = SecureIt.ToSecureString(value); }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public string ImprintIndexValues
        {
            get { return _ImprintIndexValues; }
            set { _ImprintIndexValues = value; }
        }

        public string[] CurrentFieldValues
        {
            get { return _CurrentFieldValues; }
            set { _CurrentFieldValues = value; }
        }

        private int ParentHwnd { get; set; }
        public void SetHwnd(int hwnd)
        {
            ParentHwnd = hwnd;
        }

        /// <summary>
        /// Shows scanner progress/cancel dialog.
        /// </summary>
        /// <returns>0 = user canceled, 1 = ok (done), -1 = otherwise</returns>
        public int ScanOpenDialog(string prompt = "")
        {
            var cancelWindow = new ScanOpenCancelWindow(ParentHwnd, prompt);
            cancelWindow.ShowDialog();

            if (cancelWindow.Result == ScanOpenCancelResult.UserCancel) { return 0; }
            else if (cancelWindow.Result == ScanOpenCancelResult.Done) { return 1; }
            return -1;
        }

        /// <summary>
        /// Shows a field-select dialog listing the fields in the loaded job. Returns the selected
        /// field number and page number as an array, or -2, -1 when the user closed the dialog
        /// without selecting one.
        /// </summary>
        public int[] SelectFieldDialog(int pageNumber, bool showImprint, string prompt = "")
        {
            var fields = JobSettings.FieldSelectList.ToArray();
            var dialog = new SelectFieldWindow(ParentHwnd, pageNumber, fields, showImprint, prompt);
            var completed = dialog.ShowDialog();
            if (completed.Value) { return new[] { dialog.SelectedField, dialog.SelectedPage }; }
            // -2 and -1 mean the dialog was closed without a selection.
            return new[] { -2, -1 };
        }

        /// <summary>
        /// Shows the schedule dialog.
        /// </summary>
        public void ScheduleDialog(string prompt = "")
        {
            var dialog = new ScheduleWindow(ParentHwnd, prompt);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Shows a multi-line text-edit dialog. Returns the edited text, or the
        /// original text unchanged when the user cancelled.
        /// </summary>
        public string LongTextDialog(string text = "", string prompt = "")
        {
            var dialog = new LongTextWindow(ParentHwnd, text, prompt);
            ShowBlockingModeless(dialog);
            // A cancelled dialog returns the text that was passed in.
            return !dialog.Canceled ? dialog.TextValue : text;
        }

        /// <summary>
        /// Shows a date-select (calendar) dialog. Returns the selected date as
        /// "yyyy-MM-dd", or an empty string when nothing was selected.
        /// </summary>
        public string DateDialog(string startDate = "", string prompt = "")
        {
            try
            {
                var selected = DateTime.Now;
                if (!string.IsNullOrEmpty(startDate)) { selected = Convert.ToDateTime(startDate); }
                var dialog = new DatePickerWindow(ParentHwnd, selected, prompt);
                dialog.ShowDialog();
                // A date is returned only when the dialog was confirmed.
                if (dialog.SelectedDate != null && dialog.DialogResult.Value)
                {
                    DateTime dt = (DateTime)dialog.SelectedDate;
                    return dt.ToString("yyyy-MM-dd");
                }
                return string.Empty;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Shows the audit window with this batch's values. Both strings arrive already
        /// serialized so no COM-visible user type is needed.
        ///
        /// auditData is one line per value: AuditValue TAB Exists(0/1) TAB index values joined
        /// with ";" TAB scan destination. reasonList is one reason per line. The return is the
        /// same shape in reverse: first line "completed TAB userId", then one line per value.
        /// </summary>
        public string ShowAuditDialog(string userId, string batchId, string auditData, string reasonList)
        {
            var reasons = SplitLines(reasonList);
            var records = new List<Simple.ControlLibrary.AuditRecord>();
            foreach (var line in SplitLines(auditData))
            {
                var cols = line.Split('\t');
                records.Add(new Simple.ControlLibrary.AuditRecord
                {
                    AuditValue = cols.Length > 0 ? cols[0] : string.Empty,
                    Exists = cols.Length > 1 && cols[1] == "1",
                    IndexValues = cols.Length > 2 && cols[2].Length > 0 ? cols[2].Split(';') : new string[0],
                    ScanDestination = cols.Length > 3 ? cols[3] : string.Empty
                });
            }

            var dialog = new Simple.ControlLibrary.AuditWindow(ParentHwnd);
            dialog.LoadData(userId, batchId, records.ToArray(), reasons);
            dialog.ScanRequested = item =>
            {
                if (string.IsNullOrWhiteSpace(item.ScanDestination)) { return null; }
                // Scans a single document into the item's destination and waits for the scan to finish.
                ScanISIS = JobSettings != null && JobSettings.ConfigFile.Job.Scan.EnableIsis;
                ScanFile(item.ScanDestination, 0);
                while (!ScanDone()) { System.Threading.Thread.Sleep(250); }
                return File.Exists(item.ScanDestination) ? item.ScanDestination : null;
            };
            dialog.ShowDialog();
            var result = dialog.GetResult();
            var sb = new System.Text.StringBuilder();
            // The first line is "completed TAB userId". Each record line after it is value,
            // exists, reason and scanned path, separated by tabs.
            sb.Append(result.Completed ? "1" : "0").Append('\t').Append(result.UserId).Append("\r\n");
            foreach (var record in result.Records)
            {
                sb.Append(record.AuditValue).Append('\t').Append(record.Exists ? "1" : "0").Append('\t')
                  .Append(record.SelectedReason ?? string.Empty).Append('\t').Append(record.ScannedFilePath ?? string.Empty).Append("\r\n");
            }
            return sb.ToString();
        }

        private static string[] SplitLines(string value)
        {
            if (string.IsNullOrEmpty(value)) { return new string[0]; }
            // Both CRLF and LF line ends are accepted, and blank lines are dropped.
            return value.Replace("\r\n", "\n").Split('\n').Where(l => !string.IsNullOrWhiteSpace(l)).ToArray();
        }


        #endregion

    }
}

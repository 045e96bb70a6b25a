/*
 * Declares the late-bound COM contract through which a host drives a file-processing client. It
 * covers page and file operations on TIFF and PDF documents, conversion, scanning, OCR, barcode
 * reading, template and dictionary matching of field text, settings and dialogs, and SharePoint,
 * workflow and web transfer. The interface carries no behavior itself, and every call is
 * dispatched by name to whatever class implements it. Its properties give callers read-write,
 * read-only or write-only access to state held on that implementing object between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Simple.FileEditor.Client
{
    /// <summary>
    /// Marking the interface visible exposes it to COM even when the assembly's default visibility
    /// is off; without it, script and native hosts could not see these members at all.
    /// </summary>
    [ComVisibleAttribute(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0A1E4555-0559-4936-9C42-BE9951874854")]
    public interface iFileClient
    {
        void New();
        /// <summary>
        /// Default values such as hide = false are exported as optional COM arguments, so a
        /// late-bound caller may omit them and the implementation receives false here.
        /// </summary>
        bool Activate(bool hide = false);
        int AddPages(int PageCount);
        bool AppendFiles(string SourceFile, string DestFile);
        bool AppendTextFiles(string SourceFile, string DestFile, bool NewLine = true);
        void AddExportFile(string SourceFile, string DestFile);
        void ExportQueuedFiles();
        /// <summary>
        /// SourceFiles is passed by reference, so the implementation can assign a different array
        /// and the caller sees that array afterwards; the same holds for every other ref array
        /// parameter below.
        /// </summary>
        bool ExportSelectedFiles(ref string[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals);
        bool ExportFile(string SourceFile, string DestFile, bool Overwrite, bool RemoveOriginals);
        bool ConvertFiles(ref string[] SourceFiles, string FileType);
        bool ConvertTiffFile(string SourceFile, string DestFile);
        /// <summary>
        /// A call that passes only SourceFile and DestFile gets "_" as Separator, 4 as
        /// PageNumberLength and 1 as FileSize; the returned string array reaches COM callers as a
        /// SAFEARRAY of strings.
        /// </summary>
        string[] SplitFile(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4, int FileSize = 1);
        bool SplitFileInTwo(string SourceFile, string DestFile, int PageNumber);
        bool MergeFile(ref string[] SourceFiles, string DestFile, bool RemoveSource = true);
        bool InsertPages(string SourceFile, string DestFile, int InsertBeforePage);
        bool ReplacePage(string SourceFile, string DestFile, int InsertBeforePage, bool ReplacePage);
        bool ReplacePDFPage(string SourceFile, string DestFile, int InPageNumber, int OutPageNumber);
        bool SaveTiffPage(string SourceFile, string DestFile, int PageNumber, int NewDPIX = 0, int NewDPIY = 0, bool ConvertPages = false);
        bool SavePDFPage(string SourceFile, string DestFile, int PageNumber);
        bool SaveImageAs(string SourceFile, string DestFile, int PageNumber);
        int GetPageCount(string SourceFile);
        string[] GetFileList(string FolderPath, string Mask = "*", bool SortByDate = false, bool SortByNumber = true);
        void CopyToFolder(string DestFolder, bool Move = false, string SourceFolder = "", bool SaveText = true, bool SplitFiles = false);
        int GetColorDepth(string SourceFile);
        bool SplitPDFToTiff(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4);
        bool DeletePages(string SourceFile, int[] pages);
        bool DeletePage(string SourceFile, int page);
        void MoveBadImages(string sourceFolder, string destFolder, string fileTypes, bool copy);
        string TempFile(string FileExtension);
        string TempFolder();
        string GetMD5HashFromFile(string filePath);
        void SetJpegQuality(int NewValue, int BWCompType, int ColorCompType);
        void SetPDFResolution(int xres, int yres);
        bool IsNativePDFPage(string fileName, int PageNum);
        void SetColorConvertOption(int ColorConvertSetting);
        string ReplaceTags(string value, string fileName);
        string GetFixedCheck(string template, ref string[] fieldValues);
        double GetTextComparison(string s, string t);
        string IsAnyDate(string value);
        string GetPDFFormField(string FileName, string FieldName);
        string SetPDFFormField(string FileName, ref string[] FieldNames, ref string[] FieldValues);
        string GetDataFile(string FileName);
        bool IsSplitDataFile(string FileName);
        int SplitDataFile(string SourceFile, string DestFile, string RootPath, bool KeepOriginals = true);
        /// <summary>
        /// None of these eleven parameters has a default, so a dispatch caller must supply all of
        /// them in this order; the two int values, rotate in fourth place and resize last, are easy
        /// to misplace among the booleans.
        /// </summary>
        void ProcessFile(string filename, bool despeckle, bool deskew, int rotate,
            bool blackborder, bool holepunch, bool autorotate, bool invert, bool recompress,
            bool resample, int resize);
        void RotateEvenOdd(string SourceFile, bool EvenPages, bool OddPages, int Angle);
        bool AutoRotatePage(string ImageFile, int page, bool eraseBlackBorders);
        string MatchRegEx(string Expression, string TextToSearch, bool Reverse = false, string ResultsSeparator = "");
        string ReplaceRegEx(string FindExpression, string ReplaceExpresion, string TextToSearch, bool IgnoreCase = true);
        string FixPDF(string fileName, string fixedFileName);
        int GetMatchingField(string value, bool clear);
        int GetAutofillMatch(string AutofillResults);
        string GetAutofillCascade(string AutofillData, string KeyValue1, string KeyValue2);
        string ShowIndexDialog(string IndexData);
        string[] CustomAutofill(string keyValue1, string keyValue2, string keyValue3);
        string CustomExport(string ExportFilePath, ref string[] FieldValues);
        void EmailFiles(ref string[] SourceFiles, string EmailAddress = "", string Subject = "", string Body = "", bool UseSMTP = false, string CC = "", string BCC = "");
        void PrintPDF(string fileName, bool showDialog = false);
        void SetPDFDisplayOutline(bool Show, string Filename);
        void DownloadEmails(string DestFile);
        /// <summary>
        /// percent is a float that is filled with -1 when the caller omits it; COM callers pass it
        /// as a single-precision number.
        /// </summary>
        bool IsBlankPage(string fileName, float percent = -1);
        string GetTextPage(string FileName, int PageNumber);
        string ConvertFilesToPDF(ref string[] files, bool delete);
        /// <summary>
        /// A read-write property becomes a get and put pair on the dispatch interface, so callers
        /// read and assign ScanISIS by name as if it were a field.
        /// </summary>
        bool ScanISIS { get; set; }
        void ScanBatch(string filename);
        bool ScanDone();
        void ScanFile(string filename, int count = 0);
        void ScanInsert(string filename, int pagenum, bool singlepage);
        void ReScan(string filename, int pagenum, bool singlepage);
        void ScanSelect();
        void ScanShowSettings();
        void ScanStop();
        string ReadBarcodes(string SourceFile, string BarcodeTypes, bool EnhancedAnalysis = false, int PageNumber = 1, string XmlFile = "", bool TestMode = false);
        string GetBarcode(int fieldNumber);
        bool LoadBarcodeSidecar(string ImageFile, bool Delete = true);
        string GetBarcodeResults();
        bool HasBarcodeSidecar(string ImageFile);
        void MoveBarcodeSidecar(string SourceFile, string DestFile);
        void DeleteBarcodeSidecar(string ImageFile);
        int DeleteBarcodeSidecars(string FolderPath);
        string GetMatchingTable(int fieldNumber, string tableText);
        string ExpandTableCSV(string rowValues, bool titleRow);
        bool UsesTableDbExport();
        string ExportTableRows(string connectionString, ref string[] indexValues,
            string outputFilePath, string batchId, int connectTimeoutSeconds);
        void OCRImage(string InFile, string OutFile);
        void StartOCR(string SourceFile, string DestFile, bool FullPage = false, bool BatchMode = true, bool RotateOnly = false, bool ZoneMode = false);
        void StopOCR();
        string GetPDFText(string SourceFile, string DestFile = "", bool UseUnicode = false, int PageNumber = 0);
        string GetTextRegion(string text, int X, int Y, int w, int h);
        int CountPixels(string SourceFile, int PageNumber, int X, int Y, int W, int H, string RegionFile = "");
        int FindYCoordinate(string file, int page, int Start = 0, int Threshold = 100, int Margin = 0);
        int[] GetZoneAdjustment(string SourceFile, int PageNumber, int X, int Y, int W, int H, string text);
        void CropImage(string SourceFile, string DestFile, int x, int y, int w, int h, int Page, bool Binarize);
        string CaseFix(string Text, int CaseFixType);
        /// <summary>
        /// This overload and the next share one name, which COM does not allow; type library export
        /// keeps the first as SearchTemplate and gives the second a numeric suffix such as
        /// SearchTemplate_2, so late-bound callers reach each one under a different name.
        /// </summary>
        string SearchTemplate(string text, int fieldNum);
        /// <summary>
        /// Every parameter after template is optional, and positional COM callers fill them in
        /// order, so inserting or reordering parameters here would shift which value lands in which
        /// slot.
        /// </summary>
        string SearchTemplate(string text, string template, bool bStripCharsBeforeVars = false, bool bStripCharsAfterVars = false,
            bool bUseRegex = false, string separator = "", bool exactMatch = false);
        string SearchDict(string result, int fieldNum);
        string[] GetDict(int fieldNum);
        string[] CompleteFieldsWithLlm(string SourceFile, string MissingFieldNames);
        void ClearLlmPromptCache();
        string TrimChars(string text, string stripChars, string replaceChar = "");
        string TrimCharsField(string text, int fieldNum);
        string TrimSpaces(string text, int trimType = -1, string replaceChar = "");
        bool TextFileEmpty(string text);
        string ReplaceDefaultTemplates(string sTemplate);
        void BurnAnnotations(string FileName, bool AddDemo);
        void ImprintImage(string FileName, int StartPage, int EndPage, string Imprint);
        string ImprintIndexValues { get; set; }
        void CreateDatAndOpt(ref string[] fieldValues, ref string[] fieldNames, string prefix, int startingImageKey, int pageCount, string datPath, string imageRoot);
        int UpdateText(string fileName, string fullText);
        string ConfigFile { get; set; }
        int FileNumberLength { get; set; }
        bool NumberFirstFile { get; set; }
        string FileSeparator { get; set; }
        string PdfPassword { get; set; }
        string OCRLanguage { get; set; }
        bool FREnabled { get; set; }
        bool CloudOCREnabled { get; set; }
        bool QuickBooksEnabled { get; set; }
        string LogFile { get; set; }
        string ErrorMessage { get; set; }
        string UserName { get; set; }
        string UserPassword { get; set; }
        string[] CurrentFieldValues { get; set; }
        /// <summary>
        /// batchTime is a DateTime, which crosses IDispatch as a COM DATE value; user and filename
        /// are optional and may be left out by the caller.
        /// </summary>
        string GetLogPath(int logType, string fieldValue, DateTime batchTime, string user = "", string filename = "");
        string LoadSettings(string filename);
        string SaveSettings(string filename, bool DialogMode);
        void SetSetting(string SettingName, string Value);
        string GetSetting(string SettingName, int FieldNum = 0);
        void ShowWizard(string fileName, bool DialogMode);
        string PasswordBox(string prompt, string defaultValue);
        string StatusMessage(string module, int pages);
        /// <summary>
        /// Both cipher methods take data by reference and also return a string, so the
        /// implementation may alter the caller's variable as well as produce the result; callers
        /// should not count on data being unchanged after the call.
        /// </summary>
        string DecryptString(ref string data);
        string EncryptString(ref string data);
        void SetHwnd(int hwnd);
        int ScanOpenDialog(string prompt = "");
        int[] SelectFieldDialog(int pageNumber, bool showImprint, string prompt = "");
        void ScheduleDialog(string prompt = "");
        string LongTextDialog(string text = "", string prompt = "");
        string DateDialog(string startDate = "", string prompt = "");
        string ShowAuditDialog(string userId, string batchId, string auditData, string reasonList);
        void SharePointConnect(string url, bool debugLogEnabled, string debugLogFile, bool serverMode);
        void SharePointSetAppendMode(int appendMode);
        string SharePointUploadAndSetData(string srcFile, string destUrl, string fieldVals);
        void SharePointDisconnect();
        bool SharePointCredentialsExpired();
        void WorkflowInitialize(bool interactive);
        string WorkflowRunJob(string jobPath, string parameters);
        void WorkflowBeginBatch();
        void WorkflowAddDocument(ref string[] fieldValues);
        int WorkflowBatchCount();
        string WorkflowRunBatch(string sqbPath);
        void WorkflowShowProcedures();
        bool WorkflowEditProcedure(string jobPath);
        string WebUpload(string ExportFilePath, string UploadUrl, ref string[] FieldNames, ref string[] FieldValues);
        string GetUploadValue(string Template);
        string WebDownload(string Url, string DestinationPath);
        string SetImageProperties(string FilePath, ref string[] FieldNames, ref string[] FieldValues, string KeywordsFallback);
        bool CancelBatch { get; set; }
        bool RunOcr(string InFile, string OutFile, bool FullPage, bool RotateOnly,
            bool ZoneMode, int TimeoutMs, bool IsCloudEngine, bool SkipPdfTextExtraction, bool UseUnicodeText);
        string RunExportJob(string JobFile, string IndexFile, string ImageFolder,
            string OutputFile, string Delimiter, string FieldNames, string FieldTypes,
            string UniqueCheckFields, bool SingleFileXslt, bool Silent, bool UseBatchDefaults);
        string BuildTransformReport(string XsltFile, string IndexFile,
            string ImageFolder, string Delimiter, int Encoding);
        string FormatDate(string Value, string Format);
        void DebugOut(string Message, int Level);
        /// <summary>
        /// LogCharset, LogRunningAsService and LogLevel have setters only, so COM callers can
        /// assign them but never read them back; code that needs the current value must track it on
        /// its own side.
        /// </summary>
        int LogCharset { set; }
        bool LogRunningAsService { set; }
        int LogLevel { set; }
        string LogExcerpt(string Text, string Match, int ContextLines);
        /// <summary>
        /// LastMatchedTemplate has only a getter, so hosts can read it, but any change to it must
        /// come from the implementation and not from callers.
        /// </summary>
        string LastMatchedTemplate { get; }
        string RedactConnectionString(string ConnectionString);
        string ExtractZipFiles(string Folder, bool Recurse);
        string CloudOcrEngineName();
        string ZoneTextSource(string SourceFile);
        string MatchZoneToText(string SourceFile, int Page, int X, int Y, int W, int H);
        /// <summary>
        /// These install and licensing flags are read-only to callers, so a host can test them
        /// before invoking a feature but cannot switch them on itself.
        /// </summary>
        bool IsisInstalled { get; }
        bool IsPerUserInstall { get; }
        bool ProfessionalLicensed { get; }
        bool JobFeaturesLicensed { get; }
        string UnlicensedJobFeatures { get; }
        void SetCurrentDocument(string FileName, int PageNumber);
        string TranslateDocument(string SourceFile);
        string LlmTranslateLanguage { get; }
        string LastTranslationMessage { get; }
        bool LlmKeepOriginalDocument { get; }
        string ExportTemplateFolder { get; }
        bool InheritFolderPermissions(string FilePath);
        string ExportToSingleFile(string FileList, string DestFile, bool PdfA);
        /// <summary>
        /// JobHandoffPending and JobHandoffClaimed are get-only, so callers can only observe the
        /// hand-off state; it can change only through the hand-off methods or inside the
        /// implementation, never by direct assignment.
        /// </summary>
        bool JobHandoffStart();
        bool JobHandoffPending { get; }
        string JobHandoffTake(bool HostFree);
        bool JobHandoffClaimed { get; }
        bool JobHandoffReport(int Result);
        int LlmTokenCount(string SourceFile);
    }
}

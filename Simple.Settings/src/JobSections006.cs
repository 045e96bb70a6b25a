// The job-file sections and values that only 006 (the file editor client) reads and writes. Each
// element is named as the setting in capitals, as in the rest of the job file.
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Simple.Settings
{
    public partial class JalnoNixJob
    {
        /// <summary>
        /// Each section starts as a new default object, so a job file lacking one still gives a
        /// non-null section holding the defaults below.
        /// </summary>
        [XmlElement("OCR")] public OcrSettings Ocr { get; set; } = new OcrSettings();
        [XmlElement("LOG")] public LogSettings Log { get; set; } = new LogSettings();
        [XmlElement("BARCODE")] public BarcodeSettings Barcode { get; set; } = new BarcodeSettings();
        [XmlElement("SEARCH")] public SearchSettings Search { get; set; } = new SearchSettings();
        [XmlElement("DATABASE")] public DatabaseSettings Database { get; set; } = new DatabaseSettings();
        [XmlElement("AUTOFILL")] public AutofillSettings Autofill { get; set; } = new AutofillSettings();
        [XmlElement("ISIS")] public IsisSettings Isis { get; set; } = new IsisSettings();
        [XmlElement("IMPRINT")] public Imprint Imprint { get; set; } = new Imprint();
    }

    public partial class BatchSettings
    {
        /// <summary>
        /// XmlSerializer rejects a type in which two members share an element name, so a name added
        /// in any part of these partial classes must not repeat one used in another part.
        /// </summary>
        [XmlElement("OUTPUT")] public string Output { get; set; } = string.Empty;
        [XmlElement("OUTPUT_TYPE")] public string OutputType { get; set; } = "PDF";
        [XmlElement("ENABLE_EXPORT")] public bool EnableExport { get; set; }
        [XmlElement("AUTO_BINARIZE")] public bool AutoBinarize { get; set; } = true;
        [XmlElement("AUTO_ROTATE")] public bool AutoRotate { get; set; }
        /// <summary>
        /// Being decimal, it is written in XmlSerializer's culture-independent form, such as 0.5,
        /// whatever the machine's locale.
        /// </summary>
        [XmlElement("BLANK_THRESHOLD")] public decimal BlankThreshold { get; set; }
        [XmlElement("SPLIT_DATA_FILE")] public bool SplitDataFile { get; set; }
        [XmlElement("DATA_SPLIT_PATH")] public string DataSplitPath { get; set; } = string.Empty;
        [XmlElement("MAX_FILES")] public int MaxFiles { get; set; }
        [XmlElement("EMAIL_SEND")] public bool EmailSend { get; set; }
        [XmlElement("EMAIL_SERVER")] public string EmailServer { get; set; } = string.Empty;
        [XmlElement("EMAIL_USER")] public string EmailUser { get; set; } = string.Empty;
        [XmlElement("EMAIL_PASSWORD")] public string EmailPassword { get; set; } = string.Empty;
        /// <summary>
        /// Written as the enum member's name; a name the enum does not have makes the job file fail
        /// to load.
        /// </summary>
        [XmlElement("EMAIL_AUTH_TYPE")] public Simple.ControlLibrary.EML.EmailAuthenticationType EmailAuthType { get; set; }
        [XmlElement("EMAIL_OAUTH_PROVIDER")] public string EmailOAuthProvider { get; set; } = string.Empty;
        [XmlElement("EMAIL_OAUTH_TOKEN")] public string EmailOAuthTokenValue { get; set; } = string.Empty;
        [XmlElement("EMAIL_FOLDER")] public string EmailFolder { get; set; } = "INBOX";
        [XmlElement("EMAIL_UNREAD")] public bool EmailUnread { get; set; } = true;
        [XmlElement("EMAIL_BODY")] public bool EmailBody { get; set; }
        [XmlElement("EMAIL_HTML")] public bool EmailHtml { get; set; }
        [XmlElement("EMAIL_ATTACHMENTS")] public bool EmailAttachments { get; set; }
        [XmlElement("EMAIL_DELETE")] public bool EmailDelete { get; set; }
        [XmlElement("EMAIL_HEADERS")] public bool EmailHeaders { get; set; }
        [XmlElement("EMAIL_SAVE_TIME")] public bool EmailSaveTime { get; set; }
        [XmlElement("EMAIL_TIME")] public string EmailTime { get; set; } = string.Empty;

        /// <summary>The password as the mail server takes it.</summary>
        [XmlIgnore] public string EmailPasswordValue { get { return EmailPassword; } }

        /// <summary>The account mail is sent and fetched as.</summary>
        [XmlIgnore] public string EffectiveEmailUser { get { return EmailUser; } }
    }

    public partial class ScanSettings
    {
        [XmlElement("SHOW_SETTINGS")] public bool ShowSettings { get; set; }
        [XmlElement("ENABLE_MRC")] public bool EnableMRC { get; set; }
    }

    public partial class IndexSettings
    {
        /// <summary>
        /// The hyphen is part of the element name, unlike the underscores elsewhere; changing it
        /// would stop existing job files from setting this.
        /// </summary>
        [XmlElement("PRE-INDEX_BATCH")] public bool PreIndexBatch { get; set; }
        [XmlElement("BOOKMARK_PDF_DISPLAY")] public bool BookmarkPdfDisplay { get; set; }
        /// <summary>
        /// MaxFields below is FieldList.Count - 1 and does not read the NUMBER elements: five
        /// fields give 4, and an empty list gives -1.
        /// </summary>
        [XmlArray("FIELD_LIST"), XmlArrayItem("FIELD")] public List<IndexField> FieldList { get; set; } = new List<IndexField>();

        /// <summary>The highest field number.</summary>
        [XmlIgnore] public int MaxFields { get { return FieldList.Count - 1; } }
    }

    public partial class AdvancedSettings
    {
        [XmlElement("PDF_X")] public int PdfX { get; set; } = 300;
        [XmlElement("PDF_Y")] public int PdfY { get; set; } = 300;
        [XmlElement("PAGE_BREAK")] public string PageBreak { get; set; } = "%12%";
        [XmlElement("FILE_TYPES")] public string FileTypes { get; set; } = "tif,pdf";
        [XmlElement("OCR_LANGUAGE")] public string OcrLanguage { get; set; } = "English";
        [XmlElement("OCR_LANGUAGE_MULTI")] public string OcrLanguageMulti { get; set; } = string.Empty;
        [XmlElement("USE_REGEX")] public bool UseRegex { get; set; }
        [XmlElement("SPACE_TRIM_TYPE")] public int SpaceTrimType { get; set; }
        [XmlElement("ENABLE_ZOOM")] public bool EnableZoom { get; set; }
        /// <summary>
        /// This is a number in the file, not a member name the way DATABASE_MODE holds a
        /// DatabaseMode name.
        /// </summary>
        [XmlElement("UPLOAD_MODE")] public int UploadMode { get; set; }
        [XmlElement("UPLOAD_CLASS")] public string UploadClass { get; set; } = string.Empty;
        [XmlElement("USE_CUSTOM_EXPORT")] public bool UseCustomExport { get; set; }
        [XmlElement("SHAREPOINT_URL")] public string SharepointUrl { get; set; } = string.Empty;
        [XmlElement("SHAREPOINT_APP_ONLY")] public bool SharePointAppOnly { get; set; }
        [XmlElement("SHAREPOINT_CLIENT_ID")] public string SharePointClientId { get; set; } = string.Empty;
        [XmlElement("SHAREPOINT_TENANT_ID")] public string SharePointTenantId { get; set; } = string.Empty;
        [XmlElement("SHAREPOINT_CLIENT_SECRET")] public string SharePointClientSecretValue { get; set; } = string.Empty;
        [XmlElement("AI_API_KEY")] public string AIAPIKey { get; set; } = string.Empty;
    }

    public class OcrSettings
    {
        [XmlElement("TEXT_FILE_TYPE")] public string TextFileType { get; set; } = "txt";
        [XmlElement("OCR_ENGINE")] public int OcrEngine { get; set; }
        [XmlElement("FAST_OCR")] public bool FastOcr { get; set; }
        [XmlElement("FIRST_PAGE_ONLY")] public bool FirstPageOnly { get; set; }
        [XmlElement("OCR_DICT_SEPARATOR")] public string OcrDictSeparator { get; set; } = "|";
        [XmlElement("OCR_ROW_SEPARATOR")] public string OcrRowSeparator { get; set; } = "~";
        [XmlElement("OCR_FIELD_LENGTH")] public int OcrFieldLength { get; set; }
        /// <summary>
        /// Defaults to -1, so a job without this element reads -1 rather than 0.
        /// </summary>
        [XmlElement("OCR_REGISTRATION_FIELD")] public int OcrRegistrationField { get; set; } = -1;
        [XmlElement("MATCH_ZONES_TO_TEXT")] public bool MatchZonesToText { get; set; }
        [XmlElement("LLM_ANALYSIS_MODE")] public string LlmAnalysisMode { get; set; } = string.Empty;
        [XmlElement("LLM_TEXT_ENGINE")] public string LlmTextEngine { get; set; } = string.Empty;
        [XmlElement("LLM_TRANSLATE_TO")] public string LlmTranslateTo { get; set; } = string.Empty;
        [XmlElement("LLM_KEEP_ORIGINAL")] public bool LlmKeepOriginal { get; set; }
        [XmlElement("AWS_ENABLED")] public bool AWSEnabled { get; set; }
        [XmlElement("CLOUD_PROVIDER")] public string CloudProvider { get; set; } = string.Empty;
        [XmlElement("CLOUD_MODEL")] public string CloudModel { get; set; } = string.Empty;
    }

    /// <summary>
    /// The encoding is kept as its name and becomes an Encoding only when LogEncoding is read.
    /// </summary>
    public class LogSettings
    {
        [XmlElement("LOG_ENCODING")] public string LogEncodingName { get; set; } = string.Empty;
        [XmlElement("COLUMN_DELIMITER")] public string ColumnDelimiter { get; set; } = ",";
        [XmlElement("LOG_FIELD_NAMES")] public bool LogFieldNames { get; set; }
        [XmlElement("LOG_QUOTES")] public bool LogQuotes { get; set; }
        [XmlElement("EXPAND_TABLE")] public bool ExpandTable { get; set; }

        /// <summary>The encoding log and text files are written in; null for the system default.</summary>
        [XmlIgnore]
        public Encoding LogEncoding
        {
            // A blank or whitespace name gives null. A name Encoding.GetEncoding does not know
            // throws here, on each read, not when the job loads.
            get { return string.IsNullOrWhiteSpace(LogEncodingName) ? null : Encoding.GetEncoding(LogEncodingName); }
        }
    }

    public class BarcodeSettings
    {
        [XmlElement("BARCODE_ENGINE")] public int BarcodeEngine { get; set; }
        [XmlElement("BARCODE_TYPE")] public string BarcodeType { get; set; } = "Unknown or all";
        [XmlElement("BARCODE_CONFIDENCE")] public int BarcodeConfidence { get; set; }
        [XmlElement("BARCODE_TBR")] public int BarcodeTBR { get; set; }
    }

    public class SearchSettings
    {
        [XmlElement("FILE_VIEWER")] public int FileViewer { get; set; }
        [XmlElement("WINDOW_LAYOUT")] public string WindowLayout { get; set; } = string.Empty;
        [XmlElement("PDF_PASSWORD")] public string PdfPasswordValue { get; set; } = string.Empty;
        [XmlElement("SORT_LISTS")] public bool SortLists { get; set; }
    }

    public class DatabaseSettings
    {
        [XmlElement("DATABASE_MODE")] public DatabaseMode DatabaseMode { get; set; }
        [XmlElement("DATA_SOURCE")] public string DataSource { get; set; } = string.Empty;
        [XmlElement("DATA_TABLE")] public string DataTable { get; set; } = string.Empty;
        [XmlElement("IMAGE_FIELD")] public string ImageField { get; set; } = string.Empty;
        [XmlElement("FULL_TEXT_FIELD")] public string FullTextField { get; set; } = string.Empty;
        [XmlElement("PAGE_COUNT_FIELD")] public string PageCountField { get; set; } = string.Empty;
    }

    public class AutofillSettings
    {
        [XmlElement("MATCH_SOURCE")] public string MatchSource { get; set; } = string.Empty;
        [XmlElement("MATCH_TABLE")] public string MatchTable { get; set; } = string.Empty;
        [XmlElement("DB_KEY1")] public string DbKey1 { get; set; } = string.Empty;
        [XmlElement("DB_KEY2")] public string DbKey2 { get; set; } = string.Empty;
        [XmlElement("DB_KEY3")] public string DbKey3 { get; set; } = string.Empty;
    }

    public class IsisSettings
    {
        [XmlElement("ISIS_SCAN_SETTINGS")] public string IsisScanSettings { get; set; } = string.Empty;
    }
}

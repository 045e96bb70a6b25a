// Members of the product's shared helper library (Simple.FileFunctions) that only 006 calls:
// MAPI mail, database record updates, data files split beside PDFs, zip extraction, connection
// strings for logs, the hand-off channel to a running host, the event log, cloud OCR engine names,
// invoice line items. Their jobs belong to later issues and throw until then, except where noted.
using System;
using System.Collections.Generic;

namespace Simple.FileFunctions
{
    public static class MAPIMail
    {
        public static void EmailFies(string[] files, string emailAddress, string subject, string body)
        {
            throw new NotImplementedException("MAPI e-mail: a later issue.");
        }
    }

    public static class Database
    {
        public static int UpdateMatchingRecords(string dataSource, string dataTable, Dictionary<string, object> matches, Dictionary<string, object> updates)
        {
            throw new NotImplementedException("Full-text update of index records: a later issue.");
        }
    }

    public static class DataSplit
    {
        public static string FindDataFile(string pdfFile) { throw new NotImplementedException("Data files beside PDFs: a later issue."); }
        public static bool IsDataFile(string fileName) { throw new NotImplementedException("Data files beside PDFs: a later issue."); }
        public static List<string> Split(string dataFile, string rootPath) { throw new NotImplementedException("Data files beside PDFs: a later issue."); }
    }

    public static class ZipExtract
    {
        public static string ExtractFolder(string folder, bool recurse, bool deleteArchives) { throw new NotImplementedException("Zip extraction: a later issue."); }
    }

    public static class ConnectionSecrets
    {
        public static string Redact(string connectionString) { throw new NotImplementedException("Connection strings in logs: a later issue."); }
    }

    public static class EventLogWriter
    {
        /// <summary>Windows' event log isn't here: the error goes to the diagnostic log.</summary>
        public static void WriteError(string message, Exception ex, int eventId)
        {
            Diag.Error(message + " (" + eventId + ")", ex);
        }
    }

    public static class CloudOcrTarget
    {
        public const string TextMarker = "text";
        public static bool IsCloudValue(string value) { throw new NotImplementedException("Cloud OCR: a later issue."); }
        public static bool TryParse(string value, out string provider, out string model) { throw new NotImplementedException("Cloud OCR: a later issue."); }
    }

    public static class InvoiceCapture
    {
        public static bool LooksLikeLineItems(string[] row) { throw new NotImplementedException("QuickBooks line items: a later issue."); }
        public static List<string> ColumnNamesFor(string[] row) { throw new NotImplementedException("QuickBooks line items: a later issue."); }
    }

    /// <summary>The channel through which a procedure is handed to a host that is already running.</summary>
    public class JobHandoffServer
    {
        public static JobHandoffServer Current { get; private set; }
        public bool Claimed { get; private set; }
        public bool HasPendingRequest { get; private set; }

        public static JobHandoffServer Start() { throw new NotImplementedException("Job hand-off: a later issue."); }
        public string TakeRequest(bool hostFree) { throw new NotImplementedException("Job hand-off: a later issue."); }
        public bool Report(int result) { throw new NotImplementedException("Job hand-off: a later issue."); }
    }
}

namespace Simple.FileFunctions.Transfer
{
    public class WebUploadFields
    {
        public string FilePath { get; set; }
        public string Url { get; set; }
        public string[] Names { get; set; }
        public string[] Values { get; set; }

        public static WebUploadFields Build(string filePath, string url, string[] names, string[] values)
        {
            return new WebUploadFields { FilePath = filePath, Url = url, Names = names, Values = values };
        }
    }

    public class WebUploadResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public string Response { get; set; } = string.Empty;
        public int StatusCode { get; set; }
        public string GetResponseValue(string name) { throw new NotImplementedException("Web upload: a later issue."); }
    }

    public static class WebUploader
    {
        public static WebUploadResult Upload(WebUploadFields fields) { throw new NotImplementedException("Web upload: a later issue."); }
        public static string Download(string url, string destinationPath) { throw new NotImplementedException("Web download: a later issue."); }
    }
}

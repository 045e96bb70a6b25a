// Stands in for the product's control library (Simple.ControlLibrary), not in the repo: the host
// dialogs (WPF windows), audit records, e-mail, OAuth tokens and JSON lookup that FileClient calls.
// The dialogs are plain windows with the members FileClient reads; their content, and sending and
// fetching e-mail, belong to a later issue.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Simple.ControlLibrary
{
    /// <summary>Base of the host dialogs: a WPF window owned by the host's window handle.</summary>
    public class HostDialogWindow : Window
    {
        public HostDialogWindow() { }

        public HostDialogWindow(int parentHwnd, string prompt)
        {
            Title = prompt ?? string.Empty;
            if (parentHwnd != 0) { new System.Windows.Interop.WindowInteropHelper(this) { Owner = new IntPtr(parentHwnd) }; }
        }
    }

    public class AutofillDialog : HostDialogWindow
    {
        public string ResultString { get; set; }
        public int PreviewPage { get; set; }
        public string DocumentFile { get; set; }
        public bool CascadeMode { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public int SelectedItem { get; set; } = -1;
        public string GetSelection() { throw new NotImplementedException("Autofill dialog: a later issue."); }
    }

    public class IndexDialog : HostDialogWindow
    {
        public string ResultString { get; set; }
        public string ColDelimiter { get; set; }
        public string RowDelimiter { get; set; }
        public int PreviewPage { get; set; }
        public string DocumentFile { get; set; }
        public string GetValues() { throw new NotImplementedException("Index dialog: a later issue."); }
    }

    public enum ScanOpenCancelResult { None, UserCancel, Done }

    public class ScanOpenCancelWindow : HostDialogWindow
    {
        public ScanOpenCancelWindow(int parentHwnd, string prompt) : base(parentHwnd, prompt) { }
        public ScanOpenCancelResult Result { get; set; }
    }

    public class SelectFieldWindow : HostDialogWindow
    {
        public SelectFieldWindow(int parentHwnd, int pageNumber, string[] fields, bool showImprint, string prompt) : base(parentHwnd, prompt)
        {
            SelectedPage = pageNumber;
        }
        public int SelectedField { get; set; } = -2;
        public int SelectedPage { get; set; }
    }

    public class ScheduleWindow : HostDialogWindow
    {
        public ScheduleWindow(int parentHwnd, string prompt) : base(parentHwnd, prompt) { }
    }

    public class LongTextWindow : HostDialogWindow
    {
        public LongTextWindow(int parentHwnd, string text, string prompt) : base(parentHwnd, prompt) { TextValue = text; }
        public string TextValue { get; set; }
        public bool Canceled { get; set; } = true;
    }

    public class DatePickerWindow : HostDialogWindow
    {
        public DatePickerWindow(int parentHwnd, DateTime selected, string prompt) : base(parentHwnd, prompt) { SelectedDate = selected; }
        public DateTime? SelectedDate { get; set; }
    }

    public class AuditRecord
    {
        public string AuditValue { get; set; }
        public bool Exists { get; set; }
        public string[] IndexValues { get; set; }
        public string ScanDestination { get; set; }
        public string SelectedReason { get; set; }
        public string ScannedFilePath { get; set; }
    }

    public class AuditResult
    {
        public bool Completed { get; set; }
        public string UserId { get; set; }
        public AuditRecord[] Records { get; set; } = new AuditRecord[0];
    }

    public class AuditWindow : HostDialogWindow
    {
        private AuditResult _result = new AuditResult();
        public AuditWindow(int parentHwnd) : base(parentHwnd, "Audit") { }
        public Func<AuditRecord, string> ScanRequested { get; set; }
        public void LoadData(string userId, string batchId, AuditRecord[] records, string[] reasons)
        {
            _result = new AuditResult { UserId = userId, Records = records };
        }
        public AuditResult GetResult() { return _result; }
    }

    public static class JSON
    {
        public static string GetValue(string json, string template) { throw new NotImplementedException("JSON field lookup: a later issue."); }
    }

    public class SmtpClient
    {
        public string User { get; set; }
        public string smtpHost { get; set; }
        public string Pwd { get; set; }
        public EML.EmailAuthenticationType AuthType { get; set; }
        public OAuth.EmailTokenProvider TokenProvider { get; set; }
        public void SendEmail(string from, string to, string cc, string bcc, string subject, string body, bool html, string[] files)
        {
            throw new NotImplementedException("Sending e-mail: a later issue.");
        }
    }

    public class IMAPClient
    {
        public IMAPClient(string server, string user, string password, Action<string, string> htmlToPdf) { }
        public EML.EmailAuthenticationType AuthType { get; set; }
        public OAuth.EmailTokenProvider TokenProvider { get; set; }
        public void DownloadMessages(string destFile, bool unread, bool body, bool attachments, bool delete, bool headers, bool html, int maxFiles, string folder, string since)
        {
            throw new NotImplementedException("Downloading e-mail: a later issue.");
        }
    }
}

namespace Simple.ControlLibrary.OAuth
{
    public class EmailTokenProvider
    {
        public string Provider { get; set; }
        public string TokenBlob { get; set; }
        public string UpdatedTokenBlob { get; set; }
    }

    public static class EmailOAuthService
    {
        public static EmailTokenProvider CreateTokenProvider(string provider, string tokenBlob)
        {
            return new EmailTokenProvider { Provider = provider, TokenBlob = tokenBlob };
        }
    }
}

namespace Simple.ControlLibrary.DatabaseControl
{
    using System.Collections.Generic;

    public sealed class TableRowWriter : IDisposable
    {
        public static TableRowWriter Open(string connectionString, int connectTimeoutSeconds)
        {
            throw new NotImplementedException("Writing table rows: a later issue.");
        }
        public int InsertRows(string tableName, IList<string> columns, IList<IList<string>> rows)
        {
            throw new NotImplementedException("Writing table rows: a later issue.");
        }
        public void Dispose() { }
    }
}

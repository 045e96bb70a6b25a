// Stands in for the product's control library (Simple.ControlLibrary), not in the repo: the host
// dialogs (WPF windows), audit records and OAuth tokens that FileClient calls. WPF doesn't run on Mono and the
// dialogs aren't rebuilt here: they are plain windows with the members FileClient reads. (E-mail, JSON
// lookup and the table row writer have files of their own.)
using System;
using System.Collections.Generic;
using System.Windows;

namespace Simple.ControlLibrary
{
    /// <summary>Base of the host dialogs: a WPF window owned by the host's window handle.</summary>
    public class HostDialogWindow : Window
    {
        /// <summary>
        /// Leaves Title and the window's owner at their WPF defaults; the derived dialogs below
        /// chain to the other constructor instead.
        /// </summary>
        public HostDialogWindow() { }

        /// <summary>
        /// A parentHwnd of 0 gives a window with no owner, and a null prompt gives an empty title.
        /// </summary>
        public HostDialogWindow(int parentHwnd, string prompt)
        {
            Title = prompt ?? string.Empty;
            // The helper is created only to set the native owner of this window to the host's
            // handle, so the dialog is tied to the host window; the helper itself is not kept.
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
        /// <summary>
        /// Every call throws NotSupportedException, whatever the properties hold, so a caller gets
        /// no selection from this method.
        /// </summary>
        public string GetSelection() { throw new NotSupportedException("The WPF autofill dialog doesn't run on Mono and isn't rebuilt here."); }
    }

    public class IndexDialog : HostDialogWindow
    {
        public string ResultString { get; set; }
        public string ColDelimiter { get; set; }
        public string RowDelimiter { get; set; }
        public int PreviewPage { get; set; }
        public string DocumentFile { get; set; }
        /// <summary>
        /// Like GetSelection above, this always throws NotSupportedException.
        /// </summary>
        public string GetValues() { throw new NotSupportedException("The WPF index dialog doesn't run on Mono and isn't rebuilt here."); }
    }

    public enum ScanOpenCancelResult { None, UserCancel, Done }

    public class ScanOpenCancelWindow : HostDialogWindow
    {
        public ScanOpenCancelWindow(int parentHwnd, string prompt) : base(parentHwnd, prompt) { }
        /// <summary>
        /// Starts at None, the enum's first value, until something sets it.
        /// </summary>
        public ScanOpenCancelResult Result { get; set; }
    }

    public class SelectFieldWindow : HostDialogWindow
    {
        public SelectFieldWindow(int parentHwnd, int pageNumber, string[] fields, bool showImprint, string prompt) : base(parentHwnd, prompt)
        {
            // Only the page number is stored here, so SelectedPage reads back the page passed in
            // until it is set.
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
        /// <summary>
        /// Starts true, so the window reads as cancelled until something sets it to false.
        /// </summary>
        public bool Canceled { get; set; } = true;
    }

    public class DatePickerWindow : HostDialogWindow
    {
        public DatePickerWindow(int parentHwnd, DateTime selected, string prompt) : base(parentHwnd, prompt) { SelectedDate = selected; }
        /// <summary>
        /// Nullable, starts at the date passed to the constructor.
        /// </summary>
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
        /// <summary>
        /// Defaults to an empty array rather than null, though LoadData replaces it with whatever
        /// array it is given, null included.
        /// </summary>
        public AuditRecord[] Records { get; set; } = new AuditRecord[0];
    }

    public class AuditWindow : HostDialogWindow
    {
        /// <summary>
        /// Before LoadData runs, GetResult answers this empty result: Completed false, UserId null
        /// and no records.
        /// </summary>
        private AuditResult _result = new AuditResult();
        public AuditWindow(int parentHwnd) : base(parentHwnd, "Audit") { }
        public Func<AuditRecord, string> ScanRequested { get; set; }
        public void LoadData(string userId, string batchId, AuditRecord[] records, string[] reasons)
        {
            // Each call builds a fresh result, so Completed is false again and any earlier result
            // is dropped.
            _result = new AuditResult { UserId = userId, Records = records };
        }
        /// <summary>
        /// Answers the stored instance itself, so a caller's changes to it show up in later calls
        /// until LoadData runs again.
        /// </summary>
        public AuditResult GetResult() { return _result; }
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
            // Copies the two strings in as given, with no check; UpdatedTokenBlob stays null on
            // the new provider.
            return new EmailTokenProvider { Provider = provider, TokenBlob = tokenBlob };
        }
    }
}

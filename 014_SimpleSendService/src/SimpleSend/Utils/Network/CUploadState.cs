// The product's transfer progress types (missing from the repository).
using System;

namespace SimpleSend.Utils.Network
{
    public delegate void ReportProgressDelegate(int iProgressPercentage, CUploadState state);

    /// <summary>Where a transfer stands: the file being sent and how many of the files are done.</summary>
    public class CUploadState
    {
        public CUploadState(string sFileName, int iDone, int iCount) { FileName = sFileName; Done = iDone; Count = iCount; }

        public string FileName { get; private set; }
        public int Done { get; private set; }
        public int Count { get; private set; }
    }

    /// <summary>A line of the FTP dialogue.</summary>
    public class BrowserLoggingEventArgs : EventArgs
    {
        public BrowserLoggingEventArgs(string sMessage) { Message = sMessage; }

        public string Message { get; private set; }
    }
}

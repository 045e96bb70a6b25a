// The product's transfer model (missing from the repository): what the service's runner calls on
// each FTP, e-mail, automailer and file-sync transfer of a project, and the events it listens to.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SimpleSend.Utils.Network;

namespace SimpleSend.BLL
{
    public delegate void UploadedFileDelegate(object sender, UploadedFileEventArgs e);

    public delegate void TransferErrorFileDelegate(object sender, TransferErrorFileEventArgs e);

    public class UploadedFileEventArgs : EventArgs
    {
        public UploadedFileEventArgs(string sFileName, Exception ex) { FileName = sFileName; Ex = ex; }

        /// <summary>The file, or for a sent e-mail the address it went to.</summary>
        public string FileName { get; private set; }
        public Exception Ex { get; private set; }
    }

    public class TransferErrorFileEventArgs : EventArgs
    {
        public TransferErrorFileEventArgs(string sFileName, string sEmailTo, Exception ex)
        {
            FileName = sFileName;
            EmailTo = sEmailTo ?? string.Empty;
            Ex = ex;
        }

        /// <summary>One file, or several joined by '|'.</summary>
        public string FileName { get; private set; }
        /// <summary>The addresses of a failed e-mail, else empty.</summary>
        public string EmailTo { get; private set; }
        public Exception Ex { get; private set; }
    }

    public interface ITransfer
    {
        string Name { get; }
        string TransferLogName { get; }
        long Size { get; }
        CFileSetExtracter FileSetExtracter { get; set; }
        List<CTransferItem> TransferItems { get; }
        void SetHandlerFileUploaded(UploadedFileDelegate handler);
        void SetHandlerFileNotUploaded(UploadedFileDelegate handler);
        void SetHandlerFileDownloaded(UploadedFileDelegate handler);
        void SetHandlerRemoteFileRemoved(UploadedFileDelegate handler);
        void SetHandlerTransferError(TransferErrorFileDelegate handler);
        /// <summary>Sends the files of the item's file set (all given file sets when item is null) to its destination.</summary>
        void ProcessTransfer(ReportProgressDelegate progress, CTransferItem item, bool bAutomatic, List<CFileSet> fileSets);
    }

    /// <summary>What a transfer sends where: a file set (by name) and a destination (remote folder, addresses, folder).</summary>
    public class CTransferItem
    {
        public string FileSetName { get; set; } = string.Empty;
        public string Destination { get; set; } = string.Empty;

        [XmlIgnore]
        public CFileSetExtracter Extracter { get; set; }

        [XmlIgnore]
        public CFileSet FileSet { get { return Extracter == null ? null : Extracter.GetFileSet(FileSetName); } }
    }

    public class CGetFileSetEventArgs : EventArgs
    {
        public CGetFileSetEventArgs(string sFileSetName) { FileSetName = sFileSetName; }

        public string FileSetName { get; private set; }
        public CFileSet FileSet { get; set; }
    }

    /// <summary>Finds a transfer's file sets by name through whoever holds the project (GetFileSetEvent).</summary>
    public class CFileSetExtracter
    {
        public delegate void GetFileSetEventDelegate(object sender, CGetFileSetEventArgs e);

        public event GetFileSetEventDelegate GetFileSetEvent;

        public CFileSet GetFileSet(string sName)
        {
            CGetFileSetEventArgs args = new CGetFileSetEventArgs(sName);
            GetFileSetEvent?.Invoke(this, args);
            return args.FileSet;
        }
    }

    /// <summary>What every transfer kind shares: its items, its events and the walk over the files.</summary>
    public abstract class CTransferBase : ITransfer
    {
        private event UploadedFileDelegate Uploaded, NotUploaded, Downloaded, RemoteRemoved;
        private event TransferErrorFileDelegate TransferError;

        public string Name { get; set; } = string.Empty;
        public List<CTransferItem> TransferItems { get; set; } = new List<CTransferItem>();

        [XmlIgnore]
        public CFileSetExtracter FileSetExtracter { get; set; }

        [XmlIgnore]
        public abstract string TransferLogName { get; }

        [XmlIgnore]
        public long Size
        {
            get
            {
                long lSize = 0;
                foreach (CTransferItem item in TransferItems)
                    if (item.FileSet != null) lSize += item.FileSet.Size;
                return lSize;
            }
        }

        public void SetHandlerFileUploaded(UploadedFileDelegate handler) { Uploaded += handler; }
        public void SetHandlerFileNotUploaded(UploadedFileDelegate handler) { NotUploaded += handler; }
        public void SetHandlerFileDownloaded(UploadedFileDelegate handler) { Downloaded += handler; }
        public void SetHandlerRemoteFileRemoved(UploadedFileDelegate handler) { RemoteRemoved += handler; }
        public void SetHandlerTransferError(TransferErrorFileDelegate handler) { TransferError += handler; }

        public void ProcessTransfer(ReportProgressDelegate progress, CTransferItem item, bool bAutomatic, List<CFileSet> fileSets)
        {
            List<string> files = new List<string>();
            if (item != null && item.FileSet != null)
                files.AddRange(item.FileSet.FileNames);
            else if (item == null)
                foreach (CFileSet fileSet in fileSets) files.AddRange(fileSet.FileNames);
            files.RemoveAll(f => !System.IO.File.Exists(f));
            Send(files, item == null ? string.Empty : item.Destination, progress ?? delegate { });
        }

        /// <summary>Sends the existing files to the destination, raising an event for each outcome.</summary>
        protected abstract void Send(List<string> files, string sDestination, ReportProgressDelegate progress);

        protected void OnUploaded(string sFile) { Uploaded?.Invoke(this, new UploadedFileEventArgs(sFile, null)); }
        protected void OnNotUploaded(string sFile) { NotUploaded?.Invoke(this, new UploadedFileEventArgs(sFile, null)); }
        protected void OnDownloaded(string sFile) { Downloaded?.Invoke(this, new UploadedFileEventArgs(sFile, null)); }
        protected void OnRemoteRemoved(string sFile) { RemoteRemoved?.Invoke(this, new UploadedFileEventArgs(sFile, null)); }

        protected void OnError(string sFiles, string sEmailTo, Exception ex)
        {
            TransferError?.Invoke(this, new TransferErrorFileEventArgs(sFiles, sEmailTo, ex));
        }
    }
}

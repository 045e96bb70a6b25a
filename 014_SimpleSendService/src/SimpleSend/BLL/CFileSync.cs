// The product's file synchronisation (missing from the repository): brings a folder up to date with
// the files by copying; optionally removes what the folder holds beyond them, or copies that back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SimpleSend.Utils;
using SimpleSend.Utils.Network;

namespace SimpleSend.BLL
{
    public class CFileSync : CTransferBase
    {
        /// <summary>Files in the destination that are not among the sent files are deleted.</summary>
        public bool RemoveRemoteFiles { get; set; }
        /// <summary>Files in the destination that are not among the sent files are copied back beside them.</summary>
        public bool DownloadNewFiles { get; set; }

        [XmlIgnore]
        public override string TransferLogName { get { return "File sync " + Name; } }

        protected override void Send(List<string> files, string sDestination, ReportProgressDelegate progress)
        {
            string sFolder = StringHelper.ReplaceJalnoNixFolders(sDestination);
            Directory.CreateDirectory(sFolder);
            HashSet<string> sent = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < files.Count; i++)
            {
                progress(100 * i / files.Count, new CUploadState(files[i], i, files.Count));
                string sTarget = Path.Combine(sFolder, Path.GetFileName(files[i]));
                sent.Add(Path.GetFileName(files[i]));
                try
                {
                    FileInfo source = new FileInfo(files[i]), target = new FileInfo(sTarget);
                    if (target.Exists && target.Length == source.Length && target.LastWriteTimeUtc >= source.LastWriteTimeUtc)
                    {
                        OnNotUploaded(files[i]);
                        continue;
                    }
                    File.Copy(files[i], sTarget, true);
                    OnUploaded(files[i]);
                }
                catch (Exception ex)
                {
                    OnError(files[i], string.Empty, ex);
                }
            }
            if (files.Count == 0 || !(RemoveRemoteFiles || DownloadNewFiles)) return;
            string sHome = Path.GetDirectoryName(files[0]);
            foreach (string sRemote in Directory.GetFiles(sFolder))
            {
                if (sent.Contains(Path.GetFileName(sRemote))) continue;
                try
                {
                    if (RemoveRemoteFiles)
                    {
                        File.Delete(sRemote);
                        OnRemoteRemoved(sRemote);
                    }
                    else
                    {
                        File.Copy(sRemote, Path.Combine(sHome, Path.GetFileName(sRemote)), true);
                        OnDownloaded(sRemote);
                    }
                }
                catch (Exception ex)
                {
                    OnError(sRemote, string.Empty, ex);
                }
            }
        }
    }
}

// The product's FTP transfer (missing from the repository): uploads the files to a folder of an FTP
// server through FluentFTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using FluentFTP;
using SimpleSend.Utils.Network;

namespace SimpleSend.BLL
{
    /// <summary>
    /// Uploads every file under its bare name into one remote folder over a single FTP connection,
    /// reporting progress before each file and raising uploaded, skipped or error events per file.
    /// A failed connect raises one error naming all files joined by '|' and uploads nothing.
    /// </summary>
    public class CFtpTransfer : CTransferBase
    {
        public string Host { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 21;
        public string User { get; set; } = "anonymous";
        public string Password { get; set; } = string.Empty;

        [XmlIgnore]
        public override string TransferLogName { get { return string.Format("FTP {0} (ftp://{1}:{2})", Name, Host, Port); } }

        protected override void Send(List<string> files, string sDestination, ReportProgressDelegate progress)
        {
            if (files.Count == 0) return;
            // Turns the destination into one absolute path, e.g. "\out\daily\" becomes
            // "/out/daily"; null or empty becomes "/".
            string sFolder = "/" + (sDestination ?? string.Empty).Replace('\\', '/').Trim('/');
            FtpClient client = new FtpClient(Host, User, Password, Port);
            try
            {
                client.Connect();
            }
            catch (Exception ex)
            {
                // The using block below is reached only after a successful connect, so the client
                // is disposed here.
                client.Dispose();
                OnError(string.Join("|", files), string.Empty, ex);
                return;
            }
            using (client)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    // Integer percentage before each upload: three files give 0, 33 and 66.
                    progress(100 * i / files.Count, new CUploadState(files[i], i, files.Count));
                    try
                    {
                        // TrimEnd stops the root doubling its slash: "/" gives "/a.txt".
                        string sRemote = sFolder.TrimEnd('/') + "/" + Path.GetFileName(files[i]);
                        FtpStatus status = client.UploadFile(files[i], sRemote, FtpRemoteExists.Overwrite, true);
                        // Any other status raises an error with a null exception.
                        if (status == FtpStatus.Success) OnUploaded(files[i]);
                        else if (status == FtpStatus.Skipped) OnNotUploaded(files[i]);
                        else OnError(files[i], string.Empty, null);
                    }
                    catch (Exception ex)
                    {
                        OnError(files[i], string.Empty, ex);
                    }
                }
                client.Disconnect();
            }
        }
    }
}

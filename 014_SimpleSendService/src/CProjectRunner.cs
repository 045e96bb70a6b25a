/*
 * Runs one saved project once, on its own thread. The constructor loads the project from its file.
 * SpawnProject starts an STA thread on RunProject, and the service polls IsRunning to learn when
 * that run has ended. RunProject refreshes the file sets, gathers the FTP, e-mail, automailer and
 * file-sync transfers, waits for or writes stop files in the source folders, then runs each
 * transfer with this class's handlers attached. The error handler collects failed paths in
 * m_TransferErrorFiles, which the later move-or-remove step checks so those files stay where they
 * are.
 */
using System;
using System.Collections.Generic;
using SimpleSend.Utils.Network;
using SimpleSend.Utils;
using SimpleShared.Utils;
using RegSettings = BarcodeConfigurator.RegSettings;
using SimpleSend.BLL;

namespace SimpleSendService
{
    public class CProjectRunner
    {
        private CProject m_project;

        private string m_sProjectFileName;

        /// <summary>
        /// Paths reported as failed by TransferErrorFile during the current run. The list is
        /// created anew at the start of each RunProject and checked before a file is moved or
        /// deleted.
        /// </summary>
        private List<string> m_TransferErrorFiles;

        /// <summary>
        /// Sizes taken at project, current-transfer and current-file-set level as RunProject
        /// advances.
        /// </summary>
        private long m_lProjectSize = 0;
        private long m_lComponentSize = 0;
        private long m_lFileSetSize = 0;
        /// <summary>
        /// Worker thread created by SpawnProject. IsRunning reads it, so IsRunning has a meaning
        /// only after SpawnProject has run.
        /// </summary>
        private System.Threading.Thread m_Thread;

        /// <summary>
        /// Opens the project file at once, so a load failure comes out of the constructor as an
        /// exception rather than out of the run thread.
        /// </summary>
        public CProjectRunner(string projFileName)
        {
            sTransferLog = string.Empty;
            bool bIsBackup = false;
            Project = SimpleSend.BLL.CProject.Open(projFileName, ref bIsBackup);
            FileName = projFileName;
        }

        string sTransferLog;

        public SimpleSend.BLL.CProject Project 
        {
            get { return m_project; }
            set { m_project = value; }
        }

        public bool IsRunning { get { return m_Thread.IsAlive; } }

        public string FileName
        {
            get { return m_sProjectFileName; }
            set { m_sProjectFileName = value; }
        }

        /// <summary>
        /// Starts RunProject on a new single-threaded-apartment thread and returns at once. A
        /// failure to create or start the thread goes to ExceptionProcessor instead of being thrown
        /// to the caller.
        /// </summary>
        public void SpawnProject()
        {

            try
            {
                m_Thread = new System.Threading.Thread(RunProject);
                m_Thread.Name = "Run Project thread";
                m_Thread.SetApartmentState(System.Threading.ApartmentState.STA);
                m_Thread.Start();
            }
            catch (Exception exc)
            {
                SimpleSend.BLL.ExceptionProcessor.Process(exc);
            }

        }

        /// <summary>
        /// The first try block only prepares. If it fails, the method saves the debug log and
        /// returns before any stop file exists. That is why it sits outside the later try, whose
        /// finally block deletes stop files.
        /// </summary>
        private void RunProject()
        {
            List<ITransfer> transfers = new List<ITransfer>();
            List<CFileSet> fileSets = new List<CFileSet>();

            //! Get everything ready to log project sending
            SimpleSendLog.ResetLog();
            SimpleSendLog.SetOptionFromProject(Project);
            DebugLog.ResetLog();
            DebugLog.FileName = RegSettings.Instance.SendDebugLog;

            m_TransferErrorFiles = new List<string>();

            DebugLog.AddToLog("Started running project " + Project.FileName, Simple.FileFunctions.DiagLevel.Trace);

            // Must run before the transfers, because the event handlers and the move/remove step
            // fetch their log texts through Localizer.
            InitializeLocalizer();

            try
            {
                m_lProjectSize = Project.SizeAllFileSets;

                //Refresh fileset data
                for (int i = 0; i < Project.FileSets.Count; i++)
                    Project.FileSets[i].RefreshFiles();

                //Construct list of transfers
                for (int i = 0; i < Project.FTPTransfers.Count; i++)
                {
                    CFtpTransfer transfer = Project.FTPTransfers[i];
                    transfers.Add(transfer);
                }

                for (int i = 0; i < Project.EMailTransfers.Count; i++)
                {
                    transfers.Add(Project.EMailTransfers[i]);
                }

                for (int i = 0; i < Project.Automailers.Count; i++)
                    transfers.Add(Project.Automailers[i]);

                for (int i = 0; i < Project.FileSyncs.Count; i++)
                    transfers.Add(Project.FileSyncs[i]);
            }
            catch (Exception exc)
            {
                SimpleSend.BLL.ExceptionProcessor.Process(exc);
                DebugLog.AddToLog("Project preparation failed; run stopped.", Simple.FileFunctions.DiagLevel.Error);
                DebugLog.SaveLog();
                DebugLog.ResetLog();
                return;
            }


            // Maps the full path of each stop file this run wrote to its writer. The finally block
            // walks it to delete those files, and lookups in it keep the run from waiting on its
            // own stop files.
            Dictionary<string, System.IO.TextWriter> dicStop 
                = new Dictionary<string, System.IO.TextWriter>();
            try
            {
                fileSets = Project.FileSets;
                for (int i = 0; i < fileSets.Count; i++)
                {
                    // For a file set loaded from an index with a non-empty prefix, the prefix
                    // folder is handled first, unless an earlier file set already put a stop file
                    // there.
                    if (fileSets[i].Options.LoadFilesFromIndex && (fileSets[i].Options.Prefix.Length > 0)
                        && (!dicStop.ContainsKey(System.IO.Path.Combine(
                        fileSets[i].Options.Prefix, RegSettings.Instance.StopFileName))))
                    {
                        // Waits while a stop file from another process exists, checking every 5
                        // seconds at most 60 times (about 5 minutes). After that the run carries
                        // on regardless.
                        for (int j = 0; System.IO.File.Exists(System.IO.Path.Combine(
                            fileSets[i].Options.Prefix,
                            RegSettings.Instance.StopFileName))
                            && j < 60; j++)
                        {
                            //! sleep 5 seconds and check again
                            System.Threading.Thread.Sleep(5000);
                        }

                        if (fileSets[i].Options.UseStopFiles)
                        {
                            // StreamWriter creates the stop file, or overwrites one still present
                            // after the wait.
                            System.IO.TextWriter tw = new System.IO.StreamWriter(System.IO.Path.Combine(
                                fileSets[i].Options.Prefix,
                                RegSettings.Instance.StopFileName));

                            //! When JalnoNix launches an app it does not like the stop file to be zero long
                            tw.Write(" ");
                            tw.Close();
                            // Recording the path lets the finally block delete this stop file at
                            // the end of the run.
                            dicStop.Add(System.IO.Path.Combine(fileSets[i].Options.Prefix,
                                RegSettings.Instance.StopFileName), tw);
                        }
                    }

                    //! Write stop files where necessary for each file in each fileSet
                    List<string> fileNames = fileSets[i].FileNames;
                    for (int j = 0; j < fileNames.Count; j++)
                    {
                        // Each file's own folder is handled the same way as the prefix. When
                        // UseStopFiles is set, later files in the same folder find it in the
                        // dictionary and skip both the wait and the write.
                        string sFolder = System.IO.Path.GetDirectoryName(fileNames[j]);
                        // The key is built with Path.Combine as for the prefix, so the prefix folder
                        // is recognised as already holding a stop file.
                        if (!dicStop.ContainsKey(System.IO.Path.Combine(sFolder, RegSettings.Instance.StopFileName)))
                        {
                            //! Wait until the stop file has been removed by JalnoNix
                            //! Timeout after 5 minutes (5 seconds * 60).
                            for (int k = 0; System.IO.File.Exists(System.IO.Path.Combine(sFolder, RegSettings.Instance.StopFileName)) && k < 60; k++)
                            {
                                //! sleep 5 seconds and check again
                                System.Threading.Thread.Sleep(5000);
                            }

                            if (fileSets[i].Options.UseStopFiles)
                            {
                                System.IO.TextWriter tw = new System.IO.StreamWriter(System.IO.Path.Combine(sFolder, RegSettings.Instance.StopFileName));

                                //! When JalnoNix launches an app it does not like the stop file to be zero long
                                tw.Write(" ");
                                tw.Close();
                                dicStop.Add(System.IO.Path.Combine(sFolder, RegSettings.Instance.StopFileName), tw);
                            }
                        }

                        // With WaitOnFiles, each listed file that does not exist yet is waited
                        // for, up to 60 checks 5 seconds apart. If it is still missing, the loop
                        // moves on to the next file.
                        if (fileSets[i].Options.WaitOnFiles)
                        {
                            // at first this was to add a wait for JalnoNix decompress files.
                            // then set 5 minutes. Using Options WaitOnFiles.
                            for (int k = 0; !System.IO.File.Exists(fileNames[j]) && k < 60; k++)
                            {
                                //! sleep 5 seconds and check again
                                System.Threading.Thread.Sleep(5000);
                            }
                        }

                    }

                }

                //! run transfers
                for (int i = 0; i < transfers.Count; i++)
                {
                    // Each transfer has its own try, so an exception in one is logged and the
                    // remaining transfers still run.
                    try
                    {
                        ITransfer transfer = transfers[i];
                        DebugLog.AddToLog("Processing Transfer: " + transfers[i].Name,
                            Simple.FileFunctions.DiagLevel.Trace);
                        // These handlers route per-file outcomes into the send log.
                        // TransferErrorFile also records failed paths for the move/remove step.
                        transfers[i].SetHandlerFileUploaded(new UploadedFileDelegate(FileUploaded));
                        transfers[i].SetHandlerFileNotUploaded(new UploadedFileDelegate(FileNotUploaded));
                        transfers[i].SetHandlerFileDownloaded(new UploadedFileDelegate(FileDownloaded));
                        transfers[i].SetHandlerRemoteFileRemoved(new UploadedFileDelegate(RemoteFileRemoved));
                        transfers[i].SetHandlerTransferError(new TransferErrorFileDelegate(TransferErrorFile));
                        SimpleSendLog.AddComponentInfo(string.Format("{0}{1}",
                            transfers[i].TransferLogName, "\r\n"));

                        // The extracter asks for file sets by name through GetFileSetHandler,
                        // which resolves them from this project.
                        if (transfers[i].FileSetExtracter != null)
                        {
                            transfers[i].FileSetExtracter.GetFileSetEvent +=
                                new SimpleSend.BLL.CFileSetExtracter.GetFileSetEventDelegate(GetFileSetHandler);
                        }

                        m_lComponentSize = transfers[i].Size;

                        if (transfers[i].TransferItems != null)
                        {
                            List<CTransferItem> transferItems = transfers[i].TransferItems;
                            string sLastDestination = string.Empty;
                            for (int j = 0; j < transferItems.Count; j++)
                            {
                                CTransferItem transferItem = transferItems[j];
                                DebugLog.AddToLog("Beginning to Transfer " + transferItem.FileSet.Name +
                                    ". FileSet " + j + " of " + transferItems.Count + ".",
                                    Simple.FileFunctions.DiagLevel.Debug);
                                _ = transferItem.FileSet.FileNames;
                                m_lFileSetSize =transferItem.FileSet.Size;
                                // The destination heading is written only when it differs from the
                                // previous item's, so consecutive items share one heading. For
                                // example, destinations A, A, B give headings A and B. The first
                                // item gets a heading unless its destination is empty.
                                if (transferItem.Destination != sLastDestination)
                                {
                                    SimpleSendLog.AddComponentInfo(
                                        string.Format("  {0}{1}", transferItem.Destination, "\r\n"));
                                }
                                sLastDestination = transferItem.Destination;
                                transfers[i].ProcessTransfer(new ReportProgressDelegate(ReportProgress),
                                transferItem, true, fileSets);
                            }
                        }
                        else
                        {
                            // A transfer without items is processed once with a null item.
                            transfers[i].ProcessTransfer(new ReportProgressDelegate(ReportProgress),
                                null, true, fileSets);
                        }
                    }
                    catch (Exception exc)
                    {
                        DebugLog.AddToLog("Caught error attempting to run transfer: " +
                            transfers[i].Name, Simple.FileFunctions.DiagLevel.Error);
                        SimpleSend.BLL.ExceptionProcessor.Process(exc);
                    }
                }

                //! Move or Remove the files if the option has been selected
                for (int i = 0; i < Project.FileSets.Count; i++)
                {
                    if (Project.FileSets[i].Options.MoveFiles)
                    {
                        DebugLog.AddToLog("Moving files for " +
                            Project.FileSets[i].Name, Simple.FileFunctions.DiagLevel.Debug);
                        SimpleSendLog.AddLogMoveAndRemove(string.Format("{0} {1}{2}",
                            Localizer.GetString("TransferStatusForm_Moving"),
                            Project.FileSets[i].Name, "\r\n"));
                        List<CFileSet.CFileInfo> fileInfos = fileSets[i].FileInfos;
                        for (int j = 0; j < fileInfos.Count; j++)
                        {
                            if (System.IO.File.Exists(fileInfos[j].FullPath))
                            {
                                if (!m_TransferErrorFiles.Contains(fileInfos[j].FullPath))
                                {
                                    // GetFileName creates the target folder if needed and picks a
                                    // name not yet taken, so File.Move does not meet an existing
                                    // destination file.
                                    string fileName = GetFileName(fileInfos[j].FullPath,
                                        StringHelper.ReplaceJalnoNixFolders(Project.FileSets[i].Options.MovePath));
                                    System.IO.File.Move(fileInfos[j].FullPath, fileName);
                                    DebugLog.AddToLog(fileInfos[j].FullPath + " moved to " + fileName,
                                        Simple.FileFunctions.DiagLevel.Debug);
                                    SimpleSendLog.AddLogMoveAndRemove(string.Format("  {0} {1}{2}",
                                        Localizer.GetString("TransferStatusForm_Moved"),
                                        fileInfos[j].FullPath, "\r\n"));
                                }
                                else
                                {
                                    SimpleSendLog.AddLogMoveAndRemove(string.Format("  {0} was not moved due to a previous error.\n",
                                        fileInfos[j].FullPath));
                                }
                            }
                        }
                    }
                    else if (Project.FileSets[i].Options.RemoveFiles)
                    {
                        DebugLog.AddToLog("Removing files for " +
                            Project.FileSets[i].Name, Simple.FileFunctions.DiagLevel.Debug);
                        SimpleSendLog.AddLogMoveAndRemove(string.Format("{0} {1}{2}",
                            Localizer.GetString("TransferStatusForm_Removing"),
                            Project.FileSets[i].Name, "\r\n"));
                        List<CFileSet.CFileInfo> fileInfos = fileSets[i].FileInfos;
                        for (int j = 0; j < fileInfos.Count; j++)
                        {
                            if (System.IO.File.Exists(fileInfos[j].FullPath))
                            {
                                // List.Contains uses exact string equality, so only paths spelled
                                // exactly as the transfer reported them are held back.
                                if (!m_TransferErrorFiles.Contains(fileInfos[j].FullPath))
                                {
                                    System.IO.File.Delete(fileInfos[j].FullPath);
                                    SimpleSendLog.AddLogMoveAndRemove(string.Format("  {0} {1}{2}",
                                        Localizer.GetString("TransferStatusForm_Deleted"),
                                        fileInfos[j].FullPath, "\r\n"));
                                    DebugLog.AddToLog("Removed " + fileInfos[j].FullPath,
                                        Simple.FileFunctions.DiagLevel.Debug);
                                }
                                else
                                {
                                    SimpleSendLog.AddLogMoveAndRemove(string.Format("  {0} was not moved due to a previous error.\n",
                                        fileInfos[j].FullPath));
                                }
                            }
                        }

                    }
                }


                // Expands the project's log-file path with the two StringHelper substitutions and
                // creates its folder if it is missing.
                string strPath = StringHelper.ReplaceStrings(StringHelper.ReplaceJalnoNixFolders(Project.Options.LogFile));
                bool boolOverwriteLog = Project.Options.OverwriteLog;

                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(strPath)))
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(strPath));

            }
            catch (Exception exc)
            {
                SimpleSend.BLL.ExceptionProcessor.Process(exc);
            }
            finally
            {
                // Runs after success and after any exception past preparation. Each recorded
                // writer is closed and its stop file deleted before the logs are saved.
                foreach (var item in dicStop)
                {
                    System.IO.TextWriter tw = item.Value;
                    string ssfn = item.Key;
                    tw.Close();
                    System.IO.File.Delete(ssfn);
                }

                SimpleSendLog.SaveLog();
                SimpleSendLog.ReportLog();
                DebugLog.AddToLog("Finished processing project.",
                    Simple.FileFunctions.DiagLevel.Trace);
                DebugLog.SaveLog();
                DebugLog.ResetLog();

            }
        }

        /// <summary>
        /// Returns the target path for a moved file: the source file name inside the destination
        /// folder, which is created if needed. If the folder cannot be created, an
        /// ApplicationException is raised with the original exception inside. If the name is taken,
        /// a four-digit counter goes before the extension; with data.csv and data-0000.csv present,
        /// the result is data-0001.csv.
        /// </summary>
        private string GetFileName(string sSourceFileName, string sDestenationDirectory)
        {
            string sFile = System.IO.Path.Combine(sDestenationDirectory,
                System.IO.Path.GetFileName(sSourceFileName));
            if (!System.IO.Directory.Exists(sDestenationDirectory))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(sDestenationDirectory);
                }
                catch (Exception exc)
                {
                    throw new ApplicationException(string.Format("{0}: {1}",
                        Localizer.GetString("TransferStatusForm_CanotCreateDir"),
                        sDestenationDirectory), exc);
                }
            }
            if (System.IO.File.Exists(sFile))
            {
                string sNewfileName = string.Empty;
                // Tries counters 0000 to 9999 in order and stops at the first name not present.
                for (int i = 0; i <= 9999; i++)
                {
                    string szFName = i.ToString();
                    // Left-pads the counter with zeros to four digits: 7 becomes 0007, 123 becomes
                    // 0123.
                    int iLen = 4 - szFName.Length;
                    for (int j = 0; j < iLen; j++)

                    {
                        szFName = "0" + szFName;
                    }
                    sNewfileName = System.IO.Path.Combine(sDestenationDirectory, string.Format("{0}-{1}{2}",
                        System.IO.Path.GetFileNameWithoutExtension(sSourceFileName),
                        szFName, System.IO.Path.GetExtension(sSourceFileName)));
                    if (!System.IO.File.Exists(sNewfileName))
                    {
                        break;
                    }
                }
                if (sNewfileName != string.Empty)
                {
                    sFile = sNewfileName;
                }
                else
                {
                    throw new ApplicationException("Can't create file!");
                }
            }

            return sFile;
        }


        /// <summary>
        /// The culture is fixed to en-GB, so log texts come from the same resource set whatever the
        /// machine's culture.
        /// </summary>
        private void InitializeLocalizer()
        {
            Localizer.Initialize(new System.Globalization.CultureInfo("en-GB"), "SimpleSend.SimpleSendResource");
        }



        /// <summary>
        /// An existing local file is logged as success or failure depending on e.Ex. A name that is
        /// not an existing file is logged as an e-mail recipient when it contains '@'; anything
        /// else is not logged.
        /// </summary>
        private void FileUploaded(Object sender, UploadedFileEventArgs e)
        {

            if (System.IO.File.Exists(e.FileName))
            {
                string sMessage = (e.Ex != null) ?
                    Localizer.GetString("TransferStatusForm_Failed") : Localizer.GetString("TransferStatusForm_Succeeded");
                SimpleSendLog.AddLogSuccess(string.Format("    {0} {1} {2}.\n",
                    Localizer.GetString("TransferStatusForm_TransferOf"), e.FileName, sMessage));
            }
            else
            {
                //e.FileName has to contain '@' - otherwise this is a bug
                if (e.FileName.Contains("@"))
                {
                    SimpleSendLog.AddLogSuccess(string.Format("    Email sent to {0}.\n",
                        e.FileName));
                }
            }
        }

        /// <summary>
        /// This handler and the next two write file-sync outcomes to the sync section of the send
        /// log.
        /// </summary>
        private void FileNotUploaded(Object sender, UploadedFileEventArgs e)
        {
            SimpleSendLog.AddLogSync(string.Format("    {0} {1}.\n", e.FileName, Localizer.GetString("TransferStatusForm_NotUploaded")));
        }

        private void FileDownloaded(Object sender, UploadedFileEventArgs e)
        {
            SimpleSendLog.AddLogSync(string.Format("    {0} {1}.\n", e.FileName, Localizer.GetString("TransferStatusForm_Downloaded")));
        }

        private void RemoteFileRemoved(Object sender, UploadedFileEventArgs e)
        {
            SimpleSendLog.AddLogSync(string.Format("    {0} {1}.\n", e.FileName, Localizer.GetString("TransferStatusForm_RemoteRemoved")));
        }

        /// <summary>
        /// Failed files are recorded for the move/remove step, except for e-mail failures, which
        /// are only logged. A name containing '|' is split and each non-empty part recorded; for
        /// example, a.txt|b.txt| records a.txt and b.txt. The exception message, if any, is logged
        /// after the name lines.
        /// </summary>
        private void TransferErrorFile(Object sender, TransferErrorFileEventArgs e)
        {
            if (e.EmailTo.Length > 0)
            {
                SimpleSendLog.AddLogError(string.Format("    Email to {0} failed. Filename: {1}\n", e.EmailTo, e.FileName));
            }
            else if (e.FileName.Contains("|"))
            {
                string[] strFileNames = e.FileName.Split('|');
                foreach (var strFileName in strFileNames)
                {
                    if (strFileName.Length > 0)
                    {
                        m_TransferErrorFiles.Add(strFileName);
                        SimpleSendLog.AddLogError(string.Format("    Error while transferring {0}.\n", strFileName));
                    }
                }
            }
            else
            {
                m_TransferErrorFiles.Add(e.FileName);
                SimpleSendLog.AddLogError(string.Format("    Error while transferring {0}.\n", e.FileName));
            }

            if (e.Ex != null)
            {
                SimpleSendLog.AddLogError(String.Format("        Error: {0}.\n", e.Ex.Message));
            }
        }

        /// <summary>
        /// Copies an FTP dialog message into the debug log at Debug level.
        /// </summary>
        private void ftpTransfer_LoggingEvent(object sender, BrowserLoggingEventArgs e)
        {
            DebugLog.AddToLog("FTP Dialog: " + e.Message, Simple.FileFunctions.DiagLevel.Debug);
        }

        /// <summary>
        /// Answers a file-set request by looking up the requested name in this project.
        /// </summary>
        private void GetFileSetHandler(object sender, CGetFileSetEventArgs e)
        {
            e.FileSet = Project.GetFileSetByName(e.FileSetName);
        }

        /// <summary>
        /// Passed to every ProcessTransfer call. Its body is empty, so progress reports are
        /// dropped.
        /// </summary>
        public void ReportProgress(int iProgressPercentage, CUploadState state)
        {
        }


    }


}

namespace LanleTor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    using static LanleTor.CIO;

    #region Obsolite
    /// <summary>
    /// Represents a log file.
    /// </summary>
    [Obsolete("This class is obsolete, please use CLogEx instead.")]
    public class CLogToFile
    {
        /// <summary>
        /// Default log file size (256 kB).
        /// </summary>
        public const int DEFAULT_FILE_SIZE_LIMIT = 256;

        /// <summary>
        /// Minimum log size (8 kB).
        /// </summary>
        public const int MIN_LOG_FILE_SIZE = 8;

        /// <summary>
        /// Maximum log size (1 GB).
        /// </summary>
        public const int MAX_LOG_FILE_SIZE = 1048576;

        /// <summary>
        /// Log oversize default drop (%).
        /// </summary>
        private const int DEFAULT_OVERSIZE_DROP_PERCENT = 30;

        /// <summary>
        /// Object containig information about log file.
        /// </summary>
        private CFile m_LogFile;

        /// <summary>
        /// Determines if create new log file if existing one is blocked.
        /// </summary>
        private bool m_bCreateNewIfBlocked;

        /// <summary>
        /// Determines log file size limit.
        /// </summary>
        private int m_iLogFileSizeLimit = DEFAULT_FILE_SIZE_LIMIT;

        /// <summary>
        /// Log oversize drop (%).
        /// </summary>
        private int m_iOversizeDropPercent = (DEFAULT_FILE_SIZE_LIMIT * DEFAULT_OVERSIZE_DROP_PERCENT) / 100;

        /// <summary>
        /// Log constructor.
        /// </summary>
        public CLogToFile()
            : base()
        {
        }

        /// <summary>
        /// Defines log file name.
        /// </summary>
        public CFile LogFileName
        {
            get
            {
                return m_LogFile;
            }

            set
            {
                // Assigning a file truncates it and writes the "Logging started..." banner. Use
                // AppendToLog to keep existing content.
                m_LogFile = Check(value);
            }
        }

        /// <summary>
        /// Defines maximum log file size. If greater than maximum oldest changes will be expired.
        /// </summary>
        public int LogFileSizeLimit
        {
            get
            {
                return m_iLogFileSizeLimit;
            }

            set
            {
                // The limit is in kilobytes. Values outside 8..1048576 are ignored and the
                // previous limit stays.
                if (value >= MIN_LOG_FILE_SIZE && value <= MAX_LOG_FILE_SIZE)
                {
                    m_iLogFileSizeLimit = value;
                    // Despite its name the field holds kilobytes to drop: 30% of the limit,
                    // rounded down. A limit of 256 gives 76.
                    m_iOversizeDropPercent = (m_iLogFileSizeLimit * DEFAULT_OVERSIZE_DROP_PERCENT) / 100;
                }
            }
        }

        /// <summary>
        /// Determines if create new log file if existing one is blocked.
        /// </summary>
        public bool CreateNewIfBlocked
        {
            get
            {
                return m_bCreateNewIfBlocked;
            }

            set
            {
                if (m_bCreateNewIfBlocked == value)
                {
                    return;
                }

                m_bCreateNewIfBlocked = value;
            }
        }

        /// <summary>
        /// Writes your string log.
        /// </summary>
        /// <param name="sTextString">String to be indexed in the log.</param>
        public void WriteToLog(string sTextString)
        {
            WriteStringToLog(sTextString);
        }

        /// <summary>
        /// Writes your debug information (does nothing).
        /// </summary>
        /// <param name="sTextString">String to be indexed in the log.</param>
        public void WriteDebugInfo(string sTextString)
        {
        }

        /// <summary>
        /// Writes your separator to log.
        /// </summary>
        public void WriteSeparator()
        {
            WriteSeparator('*', 60);
        }

        /// <summary>
        /// Writes your separator to log.
        /// </summary>
        /// <param name="cSeparator">Separator character.</param>
        public void WriteSeparator(char cSeparator)
        {
            WriteSeparator(cSeparator, 60);
        }

        /// <summary>
        /// Writes your separator to log.
        /// </summary>
        /// <param name="cSeparator">Separator character.</param>
        /// <param name="iStringLen">String length to be writed to log.</param>
        public void WriteSeparator(char cSeparator, int iStringLen)
        {
            string sSeparator;

            // Fallback written when the requested separator cannot be built. A negative length
            // throws and is swallowed, giving 60 '*' instead.
            sSeparator = new string('*', 60);

            try
            {
                sSeparator = new string(cSeparator, iStringLen);
            }
            catch
            {
            }
            finally
            {
                WriteStringToLog(sSeparator);
            }
        }

        /// <summary>
        /// Writes error warning info.
        /// </summary>
        /// <param name="exWarn">Error exception object.</param>
        public void WriteErrInfo(ref CWarning exWarn)
        {
            // The block is framed by 60-character '!' lines.
            WriteSeparator('!');

            WriteStringToLog("ERROR: " + exWarn.MessageID);
            WriteStringToLog("MESSAGE: " + exWarn.Message);
            WriteStringToLog("STACK: " + exWarn.StackTrace);
            WriteStringToLog("SOURCE: " + exWarn.Source);
            WriteStringToLog("TARGET: " + exWarn.TargetSite);
            WriteStringToLog("TYPE: " + exWarn.GetType());

            WriteSeparator('!');
        }

        /// <summary>
        /// Writes error info.
        /// </summary>
        /// <param name="ex">Exception object.</param>
        public void WriteErrInfo(ref Exception ex)
        {
            WriteSeparator('!');

            WriteStringToLog("ERROR: " + ex.Message);
            WriteStringToLog("STACK: " + ex.StackTrace);
            WriteStringToLog("SOURCE: " + ex.Source);
            WriteStringToLog("TARGET: " + ex.TargetSite);
            WriteStringToLog("TYPE: " + ex.GetType());

            WriteSeparator('!');
        }

        /// <summary>
        /// Writes multiple valueble feilds of service information to log.
        /// </summary>
        public void WriteHeader()
        {
            try
            {
                WriteSeparator();
                // Best effort: any exception ends the header silently, leaving the lines already
                // written.
                WriteStringToLog("Application Version: " + CApplication.Version);
                WriteStringToLog("User Name: " + SystemInformation.UserName);
                WriteStringToLog("Operating System: " + Environment.OSVersion);
                WriteStringToLog("CLR version: " + Environment.Version);
                WriteStringToLog("Log file name: " + m_LogFile.FullPath);
                WriteSeparator();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Log runtime passed without needs to restart application.
        /// </summary>
        /// <param name="FileName">File name to saving data. You can use logfile methods.</param>
        public void AppendToLog(CFile FileName)
        {
            // Unlike the LogFileName setter, this keeps what the file already holds and only
            // appends a banner.
            m_LogFile = Check(FileName, false);
        }

        /// <summary>
        /// Check log size and either resets or appends data.
        /// </summary>
        /// <param name="FileName">Log file name.</param>
        /// <returns>Returns log file informations.</returns>
        private CFile Check(CFile FileName)
        {
            return (Check(FileName, true));
        }

        /// <summary>
        /// Check log size and either resets or appends data.
        /// </summary>
        /// <param name="FileName">Log file name.</param>
        /// <param name="bOverwrite">True if logging is to be cleaned.</param>
        /// <returns>Returns log file informations.</returns>
        private CFile Check(CFile FileName, bool bOverwrite)
        {
            // Must be assigned before the banner lines, because every write goes to m_LogFile.
            m_LogFile = FileName;

            // Only this first line honours bOverwrite; the banner lines after it always append.
            WriteStringToLog(new string('*', 60), bOverwrite);

            if (bOverwrite)
            {
                WriteStringToLog("Logging started...");
            }
            else
            {
                WriteStringToLog("Logging appended...");
            }

            WriteStringToLog(new string('*', 60));

            return m_LogFile;
        }

        /// <summary>
        /// Gets logstamp compatible current date and time string.
        /// </summary>
        /// <returns>Returns current data and time string formatted as [yyyy-mm-dd, hh-mm-ss].</returns>
        private string GetFormattedTime()
        {
            // 24-hour clock with hyphens in the time, then a trailing space before the text.
            return DateTime.Now.ToString("[yyyy-MM-dd, HH-mm-ss] ");
        }

        /// <summary>
        /// Writes header information only (must be called during log truncation).
        /// </summary>
        /// <param name="FileName">File name where header information will be saved.</param>
        private void WriteHeader(CFile FileName)
        {
            // Redirects writes to the given file for the header, then restores the real log so
            // later writes go there.
            CFile backup = m_LogFile;

            m_LogFile = FileName;
            WriteHeader();
            WriteStringToLog("Skipped...");
            WriteSeparator();

            m_LogFile = backup;
        }

        /// <summary>
        /// Checks the log file size.
        /// </summary>
        private void CheckSize()
        {
            if (m_LogFile == null)
            {
                return;
            }

            // FileLength is in bytes and the division truncates. A 256 kB limit therefore triggers
            // truncation at 263168 bytes (257 × 1024) and above.
            if (m_LogFile.FileLength / 1024 > m_iLogFileSizeLimit)
            {
                TruncateLogFile();
            }
        }

        /// <summary>
        /// Manages log file size, drops the oldest chages if log size exceed maximum value.
        /// </summary>
        private void TruncateLogFile()
        {
            // Monitor locks are re-entrant, so this works when reached from WriteStringToLog,
            // which already holds the same lock on this thread. The nested header writes re-enter
            // it too.
            lock (this)
            {
                FileStream OriginalFile = null;
                FileStream ModifyFile = null;

                try
                {
                    int iCharacter;

                    OriginalFile = File.OpenRead(m_LogFile.FullPath);

                    // Skips the oldest part of the file; 76 kB is byte offset 77824.
                    OriginalFile.Seek(m_iOversizeDropPercent * 1024, SeekOrigin.Begin);

                    // The temporary file starts with a fresh header, and the surviving tail is
                    // appended after it.
                    WriteHeader(new CFile(m_LogFile.FullPath + "_tmp"));

                    ModifyFile = File.Open(m_LogFile.FullPath + "_tmp", FileMode.Append);

                    // Discards the rest of the line cut by the seek, up to and including its LF,
                    // so the copy starts at a line boundary.
                    do
                    {
                        iCharacter = OriginalFile.ReadByte();
                    }
                    while (iCharacter != 0x0A);

                    iCharacter = OriginalFile.ReadByte();

                    // ReadByte returns -1 at end of file.
                    while (iCharacter != -1)
                    {
                        ModifyFile.WriteByte((byte)iCharacter);
                        iCharacter = OriginalFile.ReadByte();
                    }
                }
                catch (Exception ex)
                {
                    StopLogging(ref ex);
                    ShowWarningMessage(ref ex);
                }
                finally
                {
                    if (OriginalFile != null)
                    {
                        OriginalFile.Close();
                    }

                    if (ModifyFile != null)
                    {
                        ModifyFile.Close();
                    }
                }

                try
                {
                    // File.Move fails when the destination exists, so the original is deleted
                    // first.
                    m_LogFile.Delete();

                    bool bTryAgain = true;
                    int iTry = 0;

                    // Up to 10 renames, 50 ms apart. Messages are pumped and finalizers run
                    // between attempts so lingering handles on the file can close.
                    while (bTryAgain && iTry < 10)
                    {
                        try
                        {
                            File.Move(m_LogFile.FullPath + "_tmp", m_LogFile.FullPath);
                            bTryAgain = false;
                        }
                        catch
                        {
                            iTry++;

                            Application.DoEvents();
                            Thread.Sleep(50);
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                    }

                    // One last attempt outside the retry loop, so its exception reaches the catch
                    // below.
                    if (bTryAgain)
                    {
                        File.Move(m_LogFile.FullPath + "_tmp", m_LogFile.FullPath);
                    }
                }
                catch (Exception ex)
                {
                    StopLogging(ref ex);
                    ShowWarningMessage(ref ex);
                }
            }
        }

        /// <summary>
        /// Destructor (use for debug info only).
        /// </summary>
        ~CLogToFile()
        {
            // Runs on the finalizer thread. It writes nothing if logging was stopped or no file
            // was set.
            WriteStringToLog("Shutdown.");
        }

        /// <summary>
        /// Stops further logging if severe exception occured.
        /// </summary>
        /// <param name="ex">Exception object.</param>
        private void StopLogging(ref Exception ex)
        {
            // The event log source is the product name; failures there are swallowed in
            // WriteToEventLog.
            WriteToEventLog("Cannot write to log file.\n" + ex.Message + "\nStack: " + ex.StackTrace, EventLogEntryType.Error);
            // A null log file makes every later write return at once, so logging stays off until a
            // file is assigned again.
            m_LogFile = null;
        }

        /// <summary>
        /// Writes message to the event log.
        /// </summary>
        /// <param name="sMessage">Message to be logged.</param>
        /// <param name="EventType">Event type.</param>
        private void WriteToEventLog(string sMessage, EventLogEntryType EventType)
        {
            try
            {
                EventLog.WriteEntry(Application.ProductName, sMessage, EventType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes warning message to log.
        /// </summary>
        /// <param name="ex">Warning object.</param>
        private void ShowWarningMessage(ref Exception ex)
        {
            try
            {
                // Throwing and catching gives the warning a stack trace before it is shown.
                throw new CWarning(LanleTor.Properties.Resources.ERR_LOG_CANNOT_WRITE, ex.Message);
            }
            catch (CWarning wx)
            {
                CMessages.ShowWarningMessage(wx);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes specified string data to the log file.
        /// </summary>
        /// <param name="sText">Text string to be written to the log file.</param>
        private void WriteStringToLog(string sText)
        {
            WriteStringToLog(sText, false);
        }

        /// <summary>
        /// Writes specified string data to the log file.
        /// </summary>
        /// <param name="sText">Text string to be written to the log file.</param>
        /// <param name="bCreateNewFile">Defines if creates new log vile or appended old one (in case if old log exists).</param>
        private void WriteStringToLog(string sText, bool bCreateNewFile)
        {
            lock (this)
            {
                // Null or empty text writes nothing, not even a timestamp.
                if (m_LogFile == null || string.IsNullOrEmpty(sText))
                {
                    return;
                }

                StreamWriter swFile = null;

                try
                {
                    if (bCreateNewFile)
                    {
                        // CreateText truncates an existing file; AppendText creates the file if it
                        // is missing.
                        swFile = File.CreateText(m_LogFile.FullPath);
                    }
                    else
                    {
                        swFile = File.AppendText(m_LogFile.FullPath);
                    }

                    // WriteLine ends each entry with a newline, and the truncation scan relies on
                    // its LF.
                    swFile.WriteLine(GetFormattedTime() + sText);
                    swFile.Close();
                    // Checked after the writer is closed, so truncation can reopen and replace the
                    // file. The second Close in finally does no harm.
                    CheckSize();
                }
                catch (Exception ex)
                {
                    StopLogging(ref ex);
                    ShowWarningMessage(ref ex);
                }
                finally
                {
                    if (swFile != null)
                    {
                        swFile.Close();
                    }
                }
            }
        }
    }
    #endregion
}

/*
 * Hosts one scan session in a small topmost window with a pause/continue button and a stop button.
 * Command-line values arrive through the ConfigFile, SaveFile, ScanFlags and LogFile setters. On
 * first activation the flags choose a batch, single-file, insert, rescan, source-select or
 * settings action. Each action initializes the chosen driver (TWAIN, or ISIS when requested and
 * installed) with FinishScan as its completion callback, then queues the driver call on the UI
 * thread with BeginInvoke. WaitForPipe maps text commands read from a named pipe onto the same
 * actions, and any error kept in ErrorMessage reaches the ScanError registry setting when the form
 * closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Windows.Forms;
using Simple.FileFunctions;
using Simple.ScanControls;
using Simple.ScanControls.ISIS;
using Simple.ScanControls.TWAIN;
using Simple.Settings;

namespace ScanProcess
{
    public partial class ScanForm : Form
    {
        private const string _keyScanError = "ScanError";
        private const string _stopFileDefaullt = "STOPFILE.txt";
        /// <summary>
        /// Empty means no error. FinishScan closes the form when this is non-blank, and FormClosed
        /// copies it to the ScanError registry setting.
        /// </summary>
        private string ErrorMessage = string.Empty;
        private bool _activated = false;
        private bool _startThread = false;
        /// <summary>
        /// True while the queued ScanBatch driver call is running on the UI thread.
        /// </summary>
        private bool _scanning = false;
        private string _configFile = string.Empty;
        private string _saveFile = string.Empty;
        private string _scanFlags = string.Empty;
        private string _logFile = string.Empty;
        /// <summary>
        /// Full path of the stop file, built in the SaveFile setter and deleted by ScanStop.
        /// </summary>
        private string _fileFlag = string.Empty;
        /// <summary>
        /// Command words for WaitForPipe. Each pipe line is one of these, optionally followed by
        /// '|'-separated arguments.
        /// </summary>
        const string _msgStart = "START";
        const string _msgStop = "STOP";
        const string _msgSelect = "SELECT";
        const string _msgSettings = "SETTINGS";
        const string _msgBatch = "BATCH";
        const string _msgFile = "FILE";
        const string _msgInsert = "INSERT";
        const string _msgRescan = "RESCAN";
        const string _msgCancel = "CANCEL";

        private NamedPipeClientStream _pipeIn;
        /// <summary>
        /// The twain and isis properties create these drivers on first access and then reuse them,
        /// so each keeps the JobSettings that existed at that moment.
        /// </summary>
        private TWAINScan? _twain = null;
        private ISISScan? _isis = null;
        UserSettings? JobSettings = null;

        public ScanForm(NamedPipeClientStream pipe)
        {
            InitializeComponent();
            // Clears the ScanError registry value at start, so any value found there later comes
            // from this run.
            Reg32.SetVBSetting(_keyScanError, "", "");
            _pipeIn = pipe;
        }

        private TWAINScan twain
        {
            get
            {
                if (_twain == null)
                {
                    _twain = new(null, JobSettings);
                }
                return _twain;
            }
        }

        public ISISScan isis
        {
            get
            {
                if (_isis == null)
                {
                    _isis = new(null, JobSettings);
                }
                return _isis;
            }
        }

        /// <summary>
        /// Evaluated on every access. With no job settings and no 'z' flag, TWAIN is used. The 'z'
        /// flag or the job's EnableIsis switch requests ISIS, which is returned only when
        /// InstallCapabilities reports it installed; otherwise TWAIN. For example, flags "bz" on a
        /// machine without ISIS fall back to TWAIN.
        /// </summary>
        private ScanBase scanDriver
        {
            get
            {
                if (JobSettings == null && !ScanFlags.Contains("z"))
                { return twain; }
                if (ScanFlags.Contains("z") || JobSettings.ConfigFile.Job!.Scan.EnableIsis)
                {
                    if (InstallCapabilities.IsisInstalled)
                    { return isis; }
                }
                return twain;
            }
        }

        // these are the command line variables to handle Process comms to this app
        public string ConfigFile
        {
            get { return _configFile; }
            set
            {
                // A path that does not exist is ignored, keeping the previous file and
                // JobSettings. Assigning the same path again does not reload it.
                if (_configFile != value)
                {
                    if (File.Exists(value))
                    {
                        _configFile = value;
                        JobSettings = new UserSettings();
                        JobSettings.OpenConfigFile(_configFile);
                    }
                }
            }
        }

        public string SaveFile
        {
            get { return _saveFile; }
            set
            {
                _saveFile = value;
                // The stop file sits in the save file's folder. Its name comes from the job's
                // Batch.StopFile, or STOPFILE.txt when there are no job settings, so ConfigFile
                // must be set first. For example, C:\Scans\Box1.pdf gives C:\Scans\STOPFILE.txt.
                if (!string.IsNullOrEmpty(_saveFile))
                {
                    if (JobSettings != null)
                    {
                        _fileFlag = JobSettings.ConfigFile.Job!.Batch.StopFile;
                    }
                    else
                    {
                        _fileFlag = _stopFileDefaullt;
                    }
                    _fileFlag = Path.Combine(Path.GetDirectoryName(_saveFile), _fileFlag);

                }
            }
        }

        public string ScanFlags
        {
            get { return _scanFlags; }
            set
            {
                // Stored in lower case, so the single-letter Contains checks below match either
                // case of the input.
                _scanFlags = value.ToLower();
            }
        }

        public string LogFile
        {
            get { return _logFile; }
            set
            {
                _logFile = value;
                // The driver receives the path as given, before the _SCAN suffix is added. An
                // empty value detaches diagnostics and leaves _logFile empty.
                scanDriver.LogFile = _logFile;
                if (string.IsNullOrEmpty(value))
                {
                    Diag.Detach();
                    return;
                }
                // Inserts _SCAN before the extension in the same folder, so run.log becomes
                // run_SCAN.log for the diagnostics attached here.
                _logFile = Path.Combine(Path.GetDirectoryName(value) ?? string.Empty, Path.GetFileNameWithoutExtension(value) + "_SCAN" + Path.GetExtension(value));
                Diag.Attach(_logFile);
            }
        }

        /// <summary>
        /// This and the next two properties use defaults when there are no job settings: the prompt
        /// is shown, file numbers have four digits, and " - " separates name parts.
        /// </summary>
        private bool ShowContinue
        {
            get
            {
                if (JobSettings == null)
                { return true; }
                return JobSettings!.ConfigFile.Job!.Scan.ShowPrompt;
            }
        }

        private int FileNumberLength
        {
            get
            {
                if (JobSettings == null)
                { return 4; }
                return JobSettings!.ConfigFile.Job!.Advanced.FileNumberLength;
            }
        }

        private string FilenameSeparator
        {
            get
            {
                if (JobSettings == null)
                { return " - "; }
                return JobSettings!.ConfigFile.Job!.Index.FilenameSeparator;
            }
        }

        /// <summary>
        /// Resets the button caption, wires FinishScan as the driver's completion handlers, and
        /// queues the batch on the UI thread so this method returns at once. Continue true resumes
        /// a paused batch.
        /// </summary>
        public void ScanBatch(string filename, bool Continue = false)
        {
            try
            {
                ScanPause.Text = "&Pause Scanning";
                ErrorMessage = string.Empty;
                scanDriver.Initialize(null, null, new EventHandler(FinishScan), new EventHandler(FinishScan), null, new EventHandler(FinishScan), null);
                this.BeginInvoke(() =>
                {
                    _scanning = true;
                    scanDriver.ScanBatch(filename, FileNumberLength, FilenameSeparator, Continue);
                    _scanning = false;
                });
            }
            catch (Exception ex)
            {
                // Setup failures are recorded and the form is closed through BeginInvoke, so
                // FormClosed stores the message in the registry.
                ErrorMessage = ex.Message;
                this.BeginInvoke(() =>
                {
                    Close();
                });
            }
        }

        /// <summary>
        /// Returns ScanFilePath as it stands when the scan is queued, before the queued call has
        /// run. If setup throws, it returns the given filename instead.
        /// </summary>
        public string ScanFile(string filename, int count = 0)
        {
            try
            {
                ErrorMessage = string.Empty;
                scanDriver.Initialize(null, null, new EventHandler(FinishScan), new EventHandler(FinishScan), null, new EventHandler(FinishScan), null);
                this.BeginInvoke(() =>
                { scanDriver.ScanFile(filename); });
                return scanDriver.ScanFilePath;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                this.BeginInvoke(() =>
                {
                    Close();
                });
                return filename;
            }
        }

        /// <summary>
        /// Same queue-and-return pattern as ScanFile, but the driver inserts at the given page;
        /// ReScan below follows it too.
        /// </summary>
        public string ScanInsert(string filename, int page, int count = 0)
        {
            try
            {
                ErrorMessage = string.Empty;
                scanDriver.Initialize(null, null, new EventHandler(FinishScan), new EventHandler(FinishScan), null, new EventHandler(FinishScan), null);
                this.BeginInvoke(() =>
                { scanDriver.ScanInsert(filename, page); });
                return scanDriver.ScanFilePath;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                this.BeginInvoke(() =>
                {
                    Close();
                });
                return filename;
            }
        }

        public string ReScan(string filename, int page, int count = 0)
        {
            try
            {
                ErrorMessage = string.Empty;
                scanDriver.Initialize(null, null, new EventHandler(FinishScan), new EventHandler(FinishScan), null, new EventHandler(FinishScan), null);
                this.BeginInvoke(() =>
                { scanDriver.ReScan(filename, page); });
                return scanDriver.ScanFilePath;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                this.BeginInvoke(() =>
                {
                    Close();
                });
                return filename;
            }
        }

        public bool ScanDone()
        {
            return scanDriver.ScanFinished;
        }

        /// <summary>
        /// Completion handler for the driver. On an error, or when the job turns the prompt off,
        /// the window closes. Otherwise the button changes to Continue so the user can resume the
        /// batch through ScanPause_Click.
        /// </summary>
        public void FinishScan(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ErrorMessage) || !ShowContinue)
            {
                this.BeginInvoke(() =>
                {
                    Close();
                });
                return;
            }
            ScanPause.Text = "&Continue Scanning";
        }

        /// <summary>
        /// Hiding the window, running the driver's source selection and closing all happen in one
        /// queued call on the UI thread.
        /// </summary>
        public void ScanSelect()
        {
            ErrorMessage = string.Empty;
            this.BeginInvoke(() =>
            {
                this.Visible = false;
                scanDriver.ScanSelect();
                Close();
            });
        }

        /// <summary>
        /// With thread true, the settings dialog is queued and the form stays open. Otherwise the
        /// dialog is shown synchronously and the form closes afterwards.
        /// </summary>
        public void ScanShowSettings(bool thread)
        {
            ErrorMessage = string.Empty;
            if (thread)
            {
                this.BeginInvoke(() =>
                {
                    scanDriver.ScanShowSettingsThread();
                });
                return;
            }
            scanDriver.ScanShowSettings();
            this.BeginInvoke(() =>
            {
                Close();
            });

        }

        /// <summary>
        /// Removes the stop file, asks the driver to close its scan thread, and sets the button to
        /// Continue so the next click resumes. FormClosed also calls this, so it runs on every
        /// close.
        /// </summary>
        public void ScanStop()
        {
            Files.Delete(_fileFlag, true, false, 2000);
            scanDriver.ScanCloseThread();
            ScanPause.Text = "&Continue Scanning";
        }

        private void ScanCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The driver is disposed inside the queued call, while the Close just after this
                // block runs immediately.
                this.BeginInvoke(() =>
                {
                    scanDriver.Dispose();
                    Close();
                });
                Close();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        private void ScanPause_Click(object sender, EventArgs e)
        {
            try
            {
                // The button caption holds the pause state. Continue means a batch is paused, so
                // the click resumes it on SaveFile; any other caption stops the current scan.
                if (ScanPause.Text.Contains("Continue"))
                {
                    ScanBatch(SaveFile, true);
                }
                else
                {
                    ScanStop();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        private void ScanForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            ScanStop();
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                Reg32.SetVBSetting(_keyScanError, "", ErrorMessage);
            }
        }

        /// <summary>
        /// Reads lines until STOP, an unrecognised command or an exception sets result to false.
        /// BATCH and FILE take a file name in parts[1]. INSERT and RESCAN need exactly two numeric
        /// arguments and use SaveFile, so "INSERT|3|0" inserts at page 3.
        /// </summary>
        async Task<bool> WaitForPipe()
        {
            bool result = true;

            using var sr = new StreamReader(_pipeIn);
            while (result == true)
            {
                try
                {
                    var request = sr.ReadLine();
                    // At end of stream ReadLine returns null and Split throws. A command with no
                    // parts[1] also throws. Both are caught below, which records the message and
                    // ends the loop.
                    string[] parts = request.Split('|');
                    switch (parts[0])
                    {
                        case _msgStop:
                            result = false;
                            this.Visible = false;
                            this.BeginInvoke(() =>
                            {
                                scanDriver.Dispose();
                                Close();
                            });
                            break;
                        case _msgStart:
                            this.Visible = true;
                            break;
                        case _msgSelect:
                            this.Visible = false;
                            ScanSelect();
                            break;
                        case _msgSettings:
                            this.Visible = false;
                            ScanShowSettings(true);
                            break;
                        case _msgBatch:
                            this.Visible = true;
                            ScanBatch(parts[1]);
                            break;
                        case _msgFile:
                            this.Visible = true;
                            ScanFile(parts[1]);
                            break;
                        case _msgCancel:
                            ScanStop();
                            break;
                        case _msgInsert:
                            this.Visible = true;
                            if (parts.Length == 3)
                            {
                                ScanInsert(SaveFile, Strings.CInt(parts[1], 0), Strings.CInt(parts[2], 0));
                            }
                            break;
                        case _msgRescan:
                            this.Visible = true;
                            if (parts.Length == 3)
                            {
                                ReScan(SaveFile, Strings.CInt(parts[1], 0), Strings.CInt(parts[2], 0));
                            }
                            break;
                        default:
                            result = false;
                            break;
                    }
                    // A short sleep follows any command that ended the loop, just before it exits.
                    if (!result)
                    { System.Threading.Thread.Sleep(10); }
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    result = false;
                }
            }
            return result;
        }

        private void ScanForm_Load(object sender, EventArgs e)
        {
            // The saved position is applied only when both coordinates are non-zero, so the
            // default "0, 0" keeps the designer's centered start position.
            if (Properties.Settings.Default.Location.X != 0)
            {
                if (Properties.Settings.Default.Location.Y != 0)
                {
                    this.Location = Properties.Settings.Default.Location;
                }
            }
        }

        /// <summary>
        /// The _activated check lets this run only on the first activation. An 's' flag shows
        /// settings, before the batch when combined with 'b'. Then one action is chosen in the
        /// order b, f, i, r, c, and 'p' makes the count 1 instead of 0. The i and r actions take
        /// their page from Strings.NumberPart on the flags and run only when that value is zero or
        /// more.
        /// </summary>
        private async void ScanForm_Activated(object sender, EventArgs e)
        {
            if (_activated)
            { return; }
            try
            {
                _activated = true;
                int index = Strings.NumberPart(ScanFlags);
                if (ScanFlags.Contains("s"))
                {
                    if (ScanFlags.Contains("b"))
                    {
                        scanDriver.ShowSettings = true;
                    }
                    else
                    {
                        ScanShowSettings(false);
                    }
                }

                if (ScanFlags.Contains("b"))
                {
                    ScanBatch(SaveFile, false);
                }
                else if (ScanFlags.Contains("f"))
                {
                    if (ScanFlags.Contains("p"))
                    {
                        ScanFile(SaveFile, 1);
                    }
                    else
                    {
                        ScanFile(SaveFile, 0);
                    }
                }
                else if (ScanFlags.Contains("i") && index >= 0)
                {
                    if (ScanFlags.Contains("p"))
                    {
                        ScanInsert(SaveFile, index, 1);
                    }
                    else
                    {
                        ScanInsert(SaveFile, index, 0);
                    }
                }
                else if (ScanFlags.Contains("r") && index >= 0)
                {
                    if (ScanFlags.Contains("p"))
                    {
                        ReScan(SaveFile, index, 1);
                    }
                    else
                    {
                        ReScan(SaveFile, index, 0);
                    }
                }
                else if (ScanFlags.Contains("c"))
                {
                    ScanSelect();
                }
                else
                {
                    // Flags with 's' and no action letter are valid, because the settings dialog
                    // is the whole job.
                    if (!ScanFlags.Contains("s"))
                    { ErrorMessage = "Invalid scan parameters."; }

                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // With 's', an exception whose message is exactly "No Error" leads to source
                // selection instead.
                if (ScanFlags.Contains("s") && ErrorMessage == "No Error")
                {
                    ScanSelect();
                }
            }
        }

        private void ScanForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                // Use the RestoreBounds as the current location is not restored size and location
                Properties.Settings.Default.Location = RestoreBounds.Location;
            }
            else if (this.WindowState == FormWindowState.Normal)
            {
                // Since the window is not minimized or maximized, we can use the current size
                Properties.Settings.Default.Location = Location;
            }
            else
            {
                // The window is minimized, so we save the restore bounds that are the non-minimized/maximized size and location
                Properties.Settings.Default.Location = RestoreBounds.Location;
            }
            // Persists the user-scoped Location so ScanForm_Load can restore it on the next start.
            Properties.Settings.Default.Save();
        }
    }
}

/*
 * Configuration helpers for the Windows service registered as JalnoNixService, kept in static
 * members that the rest of the program shares. Service start and stop each run directly or through
 * a BackgroundWorker whose DoWork repeats the same steps, and both paths share the _bStarting and
 * _bStopping flags. Those flags make a second call return at once while the first is still under
 * way. Start and stop record the outcome on the open FormMain through OpenFormMain, so a worker
 * thread updates the visible window. Job data lives under the service's key in HKEY_LOCAL_MACHINE:
 * a Jobs subkey holds one value per job, and each job has its own subkey named after its file
 * stem.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using JalnoNixServiceConfig.My;

namespace JalnoNixServiceConfig
{
    internal static class ModuleMain
    {
        #region Members
        
        public static string strParameters;
        /// <summary>
        /// Starts empty. It is the caption of every start, stop and folder-check message box, and
        /// the key name under the VB settings tree in EnableDisableJob.
        /// </summary>
        public static string strOEM;
        public static string strServiceName;
        /// <summary>
        /// The folder where ServiceUninstall looks for the service executable.
        /// </summary>
        public static string strPathInstall;
        /// <summary>
        /// Filled by ServiceAccountCheck from the service's ServiceAccount registry value.
        /// </summary>
        public static string strServiceAccount;
        
        public static bool IsJobListSorted;
       
        /// <summary>
        /// Set while a stop is being issued, by either ServiceStop or the stop worker, so an
        /// overlapping call returns without acting.
        /// </summary>
        private static bool _bStopping;
        
        /// <summary>
        /// Set while a start is in progress, by either ServiceStart or the start worker; it is
        /// cleared after the wait ends or fails.
        /// </summary>
        private static bool _bStarting;
        
        
        #region Background Workers
        
        private static BackgroundWorker _bgwServiceStart;

        private static BackgroundWorker _bgwServiceStop;

        /// <summary>
        /// Replacing the worker moves the DoWork and RunWorkerCompleted handlers from the old
        /// instance to the new one, so only the current worker carries them. The accessors lock on
        /// the type because they are static and Synchronized.
        /// </summary>
        internal static BackgroundWorker bgwServiceStart
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                
                return _bgwServiceStart;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_bgwServiceStart != null)
                {
                    _bgwServiceStart.DoWork -= bgwServiceStart_DoWork;
                    
                    _bgwServiceStart.RunWorkerCompleted -= bgwServiceStart_RunWorkerCompleted;
                }
                
                _bgwServiceStart = value;
                
                if (_bgwServiceStart != null)
                {
                    _bgwServiceStart.DoWork += bgwServiceStart_DoWork;
                    
                    _bgwServiceStart.RunWorkerCompleted += bgwServiceStart_RunWorkerCompleted;
                }
            }
        }
        
        internal static BackgroundWorker bgwServiceStop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                
                return _bgwServiceStop;
            }
            
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                if (_bgwServiceStop != null)
                {
                    _bgwServiceStop.DoWork -= bgwServiceStop_DoWork;
                    
                    _bgwServiceStop.RunWorkerCompleted -= bgwServiceStop_RunWorkerCompleted;
                }
                
                _bgwServiceStop = value;
                
                if (_bgwServiceStop != null)
                {
                    _bgwServiceStop.DoWork += bgwServiceStop_DoWork;
                    
                    _bgwServiceStop.RunWorkerCompleted += bgwServiceStop_RunWorkerCompleted;
                }
            }
        }
        
        #endregion

        #endregion
        
        #region Enums
        
        public enum JobStatus
        {
            Pending = 0,
            Running = 1,
            Scheduled = 2,
            Unknown = 3,
            Stopped = 4,
            Missing = 5,
            Paused = 6,
            Stopping = 7
        }
        
        public enum ServiceStatus
        {
            NotInstalled = 0,
            NotRunning = 1,
            Running = 2
        }
        
        public enum RunState
        {
            Started = 1,
            Paused = 0,
            Restart = 2
        }
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// Creates both workers straight into the backing fields and then attaches the handlers
        /// through the property getters, so the setters' detach step does not run here.
        /// </summary>
        static ModuleMain()
        {
            strParameters = string.Empty;
            strOEM = string.Empty;
            strServiceName = string.Empty;
            strPathInstall = string.Empty;
            strServiceAccount = string.Empty;
            
            IsJobListSorted = false;
            
            _bgwServiceStart = new BackgroundWorker();
            _bgwServiceStop = new BackgroundWorker();
            
            _bStopping = false;
            _bStarting = false;
            
            bgwServiceStart.DoWork += bgwServiceStart_DoWork;
            
            bgwServiceStart.RunWorkerCompleted += bgwServiceStart_RunWorkerCompleted;
            
            bgwServiceStop.DoWork += bgwServiceStop_DoWork;
            
            bgwServiceStop.RunWorkerCompleted += bgwServiceStop_RunWorkerCompleted;
        }
        
        #endregion

        #region Functions

        /// <summary>
        /// The open main window. My.Forms is per thread, so a background worker reaching
        /// MyProject.Forms.FormMain would make a new hidden one instead.
        /// </summary>
        private static FormMain OpenFormMain
        {
            // Searches Application.OpenForms first. It falls back to the My.Forms instance only
            // when no FormMain is open.
            get
            {
                foreach (Form form in Application.OpenForms)
                    if (form is FormMain main) return main;
                return MyProject.Forms.FormMain;
            }
        }

        // -------------------------------------------------------------------
        // Watched folders
        // -------------------------------------------------------------------

        /// <summary>
        /// A watched folder is only useful if the service can actually run at
        /// least one of the jobs in it unattended. Reports the job files that
        /// cannot, and lets the user decide whether the folder is still worth
        /// adding.
        /// </summary>
        public static bool ConfirmFolderJobs(string folderPath)
        {
            // Only files matching *.sic at the folder's top level are checked; subfolders are not
            // searched.
            string[] lj;
            try
            {
                lj = System.IO.Directory.GetFiles(folderPath, "*.sic");
            }
            catch
            {
                // Not readable - leave the existing dialog's own messages to
                // explain it rather than adding a second problem to report.
                return true;
            }

            var lBlocked = new System.Text.StringBuilder();
            int lRejected = 0;
            // Passed by reference into each CanRun call, so the reason appended for a rejected
            // file is whatever CanRun left in it for that file.
            string lReason = null;
            foreach (var lPath in lj)
            {
                if (!Simple.FileFunctions.UnattendedJob.CanRun(lPath, ref lReason))
                {
                    lRejected++;
                    lBlocked.AppendLine(System.IO.Path.GetFileName(lPath) + " - " + lReason);
                }
            }

            // Nothing wrong with any of it, or the folder is empty
            if (lRejected == 0)
                return true;

            // Worked cases: an empty folder or 3 files with 0 rejected returns true before any
            // prompt; 3 of 3 rejected shows an error and returns false; 1 of 3 rejected asks
            // Yes/No and returns true only on Yes.
            if (lRejected == lj.Length)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Folder: " + folderPath + "\r\n" +
                    "None of the job files in this folder is able to run unattended:\r\n\r\n" +
                    lBlocked.ToString() +
                    "\r\n" +
                    "Please check the settings and try again.",
                    strOEM,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand);
                return false;
            }

            // Some can still run - say which, and let the user decide whether
            // the rest are worth having
            return System.Windows.Forms.MessageBox.Show(
                "Folder: " + folderPath + "\r\n" +
                "These job files are not able to run unattended and will be skipped:\r\n\r\n" +
                lBlocked.ToString() +
                "\r\n" +
                "Add the folder anyway?",
                strOEM,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>
        /// Opens the job's own subkey for writing, named after the file stem, so
        /// "D:\Jobs\Daily.sic" maps to ...\JalnoNixService\Daily. OpenSubKey returns null when that
        /// subkey does not exist.
        /// </summary>
        public static RegistryKey GetKey(string JobName)
        {
            var Key = JalnoNixServiceConfig.My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + Path.GetFileNameWithoutExtension(JobName), true);
            return Key;
        }

        public static bool JobDelete(string JobFilePath)
        {
            string JobName;

            JobName = Path.GetFileNameWithoutExtension(JobFilePath);

            try
            {
                // The Jobs value is removed first and the job's subkey second. If the first step
                // throws, for example because Jobs is missing and OpenSubKey returned null, the
                // subkey is left in place and false is returned.
                JalnoNixServiceConfig.My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", true).DeleteValue(JobName);
                JalnoNixServiceConfig.My.MyProject.Computer.Registry.LocalMachine.DeleteSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Blocks the calling thread for up to 20 seconds while waiting for Running. If that wait
        /// runs out, WaitForStatus throws, and the exception's message is shown like any other
        /// start failure.
        /// </summary>
        public static void ServiceStart()
        {
            if (_bStarting)
                return;

            _bStarting = true;
            
            var SvcController = new ServiceController("JalnoNixService");
            try
            {
                TimeSpan Timeout = TimeSpan.FromMilliseconds(20000);
                SvcController.Start();
                SvcController.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                OpenFormMain.ServiceStopRequested = false;
            }
            catch (Exception Exc)
            {
                string errmsg = string.Empty;
                if (Exc.InnerException != null)
                {
                    // A logon failure is recognised only by an exact match on the inner
                    // exception's message text; any other inner message falls back to the outer
                    // exception's message.
                    if ((Exc.InnerException.Message ?? "") == "The service did not start due to a logon failure")
                        errmsg = "Please check service account credentials";
                    else
                        errmsg = Exc.Message;
                }
                else
                {
                    errmsg = Exc.Message;
                }
                
                MessageBox.Show("Failed Starting " + strOEM + " Service\r\n" + errmsg, strOEM, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // Cleared on both the success and the failure path, because the catch above does not
            // rethrow.
            _bStarting = false;
        }

        /// <summary>
        /// Only issues the stop request and does not wait for the Stopped state. The flag is
        /// cleared in finally, whether Stop succeeds or the error box is shown.
        /// </summary>
        public static void ServiceStop()
        {
            var SvcController = new ServiceController("JalnoNixService");
                
            if (_bStopping)
                return;

            _bStopping = true;
            _bStopping = true;
            try
            {
                SvcController.Stop();
                OpenFormMain.ServiceStopRequested = true;
            }
            catch (Exception Exc)
            {
                MessageBox.Show("Failed Stopping " + strOEM + " Service\r\n" + Exc.Message, strOEM, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                _bStopping = false;
            }
        }

        /// <summary>
        /// Prefers JalnoNixService.exe in the install folder and otherwise tries strOEM followed by
        /// "Service.exe". For strOEM "X", that is XService.exe.
        /// </summary>
        public static void ServiceUninstall()
        {
            string appPath;
            
            appPath = Path.Combine(strPathInstall, "JalnoNixService.exe");
            if (!File.Exists(appPath))
                appPath = Path.Combine(strPathInstall, strOEM + "Service.exe");

            // Acts only when the service is registered, which is judged by its ImagePath value
            // being present, as installutil wrote it.
            Simple.FileFunctions.Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService");
            // The uninstall runs only when the ImagePath value is present, and does nothing at all
            // when the service is not registered.
            if (JalnoNixServiceConfig.My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "ImagePath", null) != null)
            {
                try
                {
                    if (File.Exists(appPath))
                    {
                        // installutil is taken from the program's own folder and launched hidden
                        // without waiting for it to exit, so the message that follows reports that
                        // it was started, not its result.
                        Interaction.Shell("" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installutil.exe") + " /u /LogFile= \"" + appPath + "\"", AppWinStyle.Hide, false, -1);
                    }
                    else
                    {
                        MessageBox.Show("Could Not Find File: " + appPath, MyProject.Forms.FormMain.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    MessageBox.Show("Service uninstalled", "Service Control", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception Exc)
                {
                    MessageBox.Show("Failed to Remove Service.\r\n" + Exc.Message, MyProject.Forms.FormMain.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Builds a seven-column row: 0 is the status, 1 the job path, 5 the last run and 6 the
        /// last PID, and columns 2 to 4 are left empty. It returns false if adding the row to
        /// FormMain's list throws.
        /// </summary>
        public static bool JobAddToListView(string Status, string JobFilePath, string LastRun, string LastPID)
        {
            string[] arrItems;

            arrItems = new string[7];

            for (int i = 0, loopTo = arrItems.Length - 1; i <= loopTo; i++)
                arrItems[i] = string.Empty;

            arrItems[0] = Status;
            arrItems[1] = JobFilePath;
            arrItems[5] = LastRun;
            arrItems[6] = LastPID;

            try
            {
                var lvItem = new ListViewItem(arrItems);
                JalnoNixServiceConfig.My.MyProject.Forms.FormMain.ListViewJobFiles.Items.Add(lvItem);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Any response from GetResponse counts as running. An HTTP error status makes GetResponse
        /// throw WebException, and a non-HTTP response fails the cast, so both give false, as does
        /// an empty or null URL.
        /// </summary>
        public static bool GetWebServiceStatus(string ServiceURL)
        {
            if (string.IsNullOrEmpty(ServiceURL))
            {
                return false;
            }
            else
            {
                bool webIsRunning = false;

                try
                {
                    var webRequest = System.Net.WebRequest.Create(ServiceURL);
                    using (var webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse())
                    {
                        webIsRunning = true;
                    }
                }
                catch (Exception)
                {
                    // Web service is not running
                    return false;
                }

                return webIsRunning;
            }

        }

        /// <summary>
        /// If reading the registry throws, the method returns and the drop-down is left as it was.
        /// </summary>
        public static void ServiceAccountCheck()
        {
            try
            {
                strServiceAccount = Conversions.ToString(JalnoNixServiceConfig.My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "ServiceAccount", ""));
            }
            catch (Exception)
            {
                return;
            }

            // "System" and "User" select items 0 and 1 by exact, case-sensitive match; anything
            // else, including an empty value, selects item 0.
            string loopTest = strServiceAccount ?? "";
            if (loopTest == "System")
            {
                MyProject.Forms.FormMain.ddlServiceAccount.SelectedIndex = 0;
            }
            else if (loopTest == "User")
            {
                MyProject.Forms.FormMain.ddlServiceAccount.SelectedIndex = 1;
            }
            else
            {
                MyProject.Forms.FormMain.ddlServiceAccount.SelectedIndex = 0;
            }
        }

        #endregion

        #region Background Method Events

        /// <summary>
        /// Runs on the worker's thread, which is why it reaches the window through OpenFormMain
        /// instead of My.Forms. It shares _bStarting with ServiceStart, so the two cannot overlap.
        /// </summary>
        private static void bgwServiceStart_DoWork(object sender, DoWorkEventArgs e)
        {
            var SvcController = new ServiceController("JalnoNixService");
            if (SvcController == null)
                return;
            if (_bStarting)
                return;
            _bStarting = true;
            try
            {
                TimeSpan Timeout = TimeSpan.FromMilliseconds(20000);
                SvcController.Start();
                SvcController.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                OpenFormMain.ServiceStopRequested = false;
            }
            catch (Exception Exc)
            {
                string errmsg = string.Empty;
                if (Exc.InnerException != null)
                {
                    if ((Exc.InnerException.Message ?? "") == "The service did not start due to a logon failure")
                        errmsg = "Please check service account credentials";
                    else
                        errmsg = Exc.Message;
                }
                else
                {
                    errmsg = Exc.Message;
                }
                
                MessageBox.Show("Failed Starting " + strOEM + " Service\r\n" + errmsg, strOEM, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            _bStarting = false;
        }

        /// <summary>
        /// Unlike ServiceStop, a failure from Stop here is ignored and no message is shown; finally
        /// still clears _bStopping.
        /// </summary>
        private static void bgwServiceStop_DoWork(object sender, DoWorkEventArgs e)
        {
            var SvcController = new ServiceController("JalnoNixService");
            if (SvcController == null)
                return;
            if (_bStopping)
                return;
            _bStopping = true;
            _bStopping = true;
            try
            {
                SvcController.Stop();
                OpenFormMain.ServiceStopRequested = true;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _bStopping = false;
            }
        }

        /// <summary>
        /// Neither worker reports a result back; both completion handlers are empty.
        /// </summary>
        private static void bgwServiceStart_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private static void bgwServiceStop_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion

        #region Job Functions

        /// <summary>
        /// Stores bool.ToString, so "True" or "False", as JobEnabled under the current user's VB
        /// settings tree at strOEM\JobFile. CreateSubKey opens the key if it exists and creates it
        /// if not.
        /// </summary>
        public static void EnableDisableJob(string JobFile, bool JobEnabled)
        {
            JalnoNixServiceConfig.My.MyProject.Computer.Registry.CurrentUser.CreateSubKey("Software\\VB and VBA Program Settings\\" + strOEM);
            JalnoNixServiceConfig.My.MyProject.Computer.Registry.CurrentUser.CreateSubKey("Software\\VB and VBA Program Settings\\" + strOEM + "\\" + JobFile).SetValue("JobEnabled", JobEnabled.ToString());
        }

        public static DateTime ParseDate(string dateInput)
        {
            DateTime date;
            CultureInfo culture;
            
            culture = new CultureInfo("en-US");
            
            // The day-first pattern is tried first, so a text with 03 in the first field and 04 in
            // the second reads as day 3 of month 4. The en-US culture supplies the "/" and ":"
            // separators.
            if (DateTime.TryParseExact(dateInput, "dd/MM/yyyy HH:mm:ss", culture, DateTimeStyles.None, out date))
            {
                return date;
            }
            else
            {
                // Any other text goes through VB date conversion, which uses the current culture
                // and throws if the text is not a date.
                return Conversions.ToDate(dateInput);
            }
        }
        #endregion
    }    
}

/*
 * Shared helpers and state for the service: registry-backed settings, process checks, upkeep of
 * the job registry, logging to the diagnostic log and the Windows Application event log, and
 * optional mail. The static fields are read once, when the type is first used, starting with the
 * OEM name that later code splices into program paths, event sources and per-job registry keys.
 * Jobs are listed as values of the service's Jobs key, each holding a job file or folder path, and
 * JobCheck and GetJobs compare those paths with what is on disk. UpdateBatchInfo copies per-job
 * batch state from the user's program settings into the service key.
 */
extern alias ServiceControl;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using Microsoft.Win32;
using Simple.FileFunctions;
using Simple.WebJob;
// Mono's ServiceController can't reach a service: the service manager's stand-in does.
using ServiceController = ServiceControl::System.ServiceProcess.ServiceController;

namespace JalnoNixService
{
    internal static class SiModule
    {
        /// <summary>
        /// Declared first, so it is initialized before the fields below; every method here that
        /// builds a name from strOEM sees the registered branding, or "JalnoNix" when none is
        /// registered.
        /// </summary>
        public static string strOEM = GetOEM();
        // With OEM they have possibility to install the service in a differente folder
        public static string strPathInstall = My.MyProject.Application.Info.DirectoryPath + Path.DirectorySeparatorChar;
        /// <summary>
        /// The ?? "" guards against a null GetValue result before ToString, and a missing value
        /// falls back to the "" default, so this field is never null.
        /// </summary>
        public static string strServiceAccount = (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\JalnoNixService", "ServiceAccount", "") ?? "").ToString();
        public static string strServiceStartMode = (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\JalnoNixService", "ServiceStartMode", "") ?? "").ToString();
        public static string strCulture = (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\JalnoNixService", "Culture", "") ?? "").ToString();
        public static Collection<ServiceJob> myJobsCollection = new Collection<ServiceJob>();
        public static bool boolFirstJobCheck = true;
        public static bool boolEmailEnabled = false;
        public static ServiceWebJob myWebJob;
        /// <summary>
        /// Read once at type initialization. JobCheck decides whether to stop the service from this
        /// cached value, whereas ServiceWebJob calls GetWebServiceURL afresh each time.
        /// </summary>
        public static string strWebServiceURL = GetWebServiceURL();

        // ---------------------------------------------------------------------
        // check if web service is running
        public static bool GetWebServiceStatus(string ServiceURL)
        {
            bool rtn = false;
            try
            {
                // Any response that arrives counts as running. HttpWebRequest throws a
                // WebException for error status codes and for connection failures, and both yield
                // false.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ServiceURL);
                using HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                rtn = true;
            }
            catch (Exception)
            {
                return false;
            }
            return rtn;
        }
        // ---------------------------------------------------------------------

        /// <summary>
    /// gets web service url
    /// </summary>
    /// <returns></returns>
    /// <remarks></remarks>
        public static string GetWebServiceURL()
        {
            string WebServiceURL = string.Empty;
            // A null GetValue result leaves the URL empty, and a missing WebService value gives
            // the string.Empty default, so callers test for an empty string rather than null.
            if (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService", "WebService", string.Empty) != null)
            {
                WebServiceURL = Simple.FileFunctions.Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService", "WebService", string.Empty));
            }
            return WebServiceURL;
        }

        // ---------------------------------------------------------------------

        /// <summary>
    /// gets execute in: path (returns ProgramData folder)
    /// </summary>
    /// <returns></returns>
    /// <remarks></remarks>
        public static string GetAppDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        // ---------------------------------------------------------------------

        /// <summary>
    /// gets the path to jalnonix
    /// </summary>
    /// <returns></returns>
    /// <remarks></remarks>
        // ----------------------------------------------------------------------
        public static string GetJalnoNixPath()
        {
            // Prefers JalnoNix.exe in the install folder and otherwise falls back to the
            // executable named after the OEM, without checking that the fallback exists.
            string strPath = Path.Combine(strPathInstall, "JalnoNix.exe");
            if (!System.IO.File.Exists(strPath))
                strPath = Path.Combine(strPathInstall, strOEM + ".exe");
            return strPath;
        }

        /// <summary>
    /// calls JobCheck from sub timer
    /// </summary>
    /// <remarks></remarks>
        public static void JobCheckTimerElapsed()
        {
            // Always checks jobs under the fixed service name JalnoNixService.
            JobCheck("JalnoNixService");
        }

        // ------------------------------------------------------------------

        public static bool IsEmailEnabled()
        {

            // check if the use send log is enabled
            try
            {
                // The Email key is opened for writing, so this needs write access to it, and a
                // failure to open it lands in the catch and reports false. Only the exact string
                // "True" in Enabled turns mail on; a missing key also gives false.
                var tmpKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", true);
                if (tmpKey is not null)
                {
                    // if email is enabled
                    if ((Simple.FileFunctions.Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\Email", "Enabled", "")) ?? "") == "True")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        // ------------------------------------------------------------------

        // Under Mono the launched program's process is named after the runtime, not "JalnoNix":
        // it is looked up by its id.
        private static Process[] ProcessById(int PID)
        {
            try
            {
                var p = Process.GetProcessById(PID);
                // A process that has already exited is treated as absent, and a failed lookup,
                // such as no process with that id, yields an empty array instead of an exception.
                return p.HasExited ? new Process[0] : new[] { p };
            }
            catch (Exception)
            {
                return new Process[0];
            }
        }

        public static bool ProcessIsRunning(int PID)
        {
            var cProcess = ProcessById(PID);
            // PID 0 is rejected. Since ProcessById returns at most one process, the loop only
            // confirms its id.
            if (cProcess.Length > 0 & PID != 0)
            {
                for (int i = 0, loopTo = cProcess.Length - 1; i <= loopTo; i++)
                {
                    if (cProcess[i].Id == PID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        // Check if a process with the given PID is running AND was launched at
        // the expected (UTC or local — caller's choice, just be consistent)
        // StartTime. Process.Id values can be recycled by Windows; comparing
        // start times distinguishes "our process" from "some unrelated process
        // that happens to share the PID after a long enough interval".
        /// </summary>
        public static bool ProcessIsRunning(int PID, DateTime launchedStart)
        {
            if (PID == 0)
                return false;
            var cProcess = ProcessById(PID);
            foreach (var p in cProcess)
            {
                if (p.Id != PID) continue;
                if (launchedStart == DateTime.MinValue)
                    return true;                       // no recorded start time; fall back to PID alone
                try
                {
                    // Start times count as matching within 2 seconds either way. A recorded start
                    // 1.5 s before the process's StartTime gives |1.5| < 2 and true, while 3 s
                    // apart gives false, and the PID is taken to belong to another process.
                    var delta = p.StartTime - launchedStart;
                    return Math.Abs(delta.TotalSeconds) < 2;
                }
                catch
                {
                    return true;                       // access denied on StartTime; trust PID
                }
            }
            return false;
        }

        // ---------------------------------------------------------------------

        public static bool KillProcess(int PID)
        {
            bool bKilled = false;
            {
                bKilled = false;
                try
                {
                    // When Kill throws, for instance because the process is already gone, the
                    // result falls back to whether the PID is still running, so a process that no
                    // longer exists counts as killed.
                    Process.GetProcessById(PID).Kill();
                    bKilled = true;
                }
                catch (Exception)
                {
                    bKilled = !ProcessIsRunning(PID);
                }
            }

            return bKilled;
        }

        // ---------------------------------------------------------------------

        public static bool SendMail(string strLog)
        {
            bool rtn = true;
            try
            {
                // Gated by the boolEmailEnabled flag, not by a fresh IsEmailEnabled read. The
                // method returns true when mail is disabled, and false only when building or
                // sending fails.
                if (boolEmailEnabled)
                {
                    using var cEmail = new ServiceEmail();
                    cEmail.Body = strLog;
                    cEmail.Send();
                }
            }
            catch (Exception)
            {
                rtn = false;
            }
            return rtn;
        }

        // ---------------------------------------------------------------------

        public static bool AddToAppLog(string strLogText, string strJobPath, EventLogEntryType EntryType, bool SendLogMail = false)
        {
            // write to log file
            switch (EntryType)
            {
                // Every entry goes to the diagnostic log first, outside the try. Error and Warning
                // map to the matching ServiceLog writers, and every other entry type goes to Info.
                case EventLogEntryType.Error:
                    ServiceLog.Error(strLogText);
                    break;
                case EventLogEntryType.Warning:
                    ServiceLog.Warn(strLogText);
                    break;
                default:
                    ServiceLog.Info(strLogText);
                    break;
            }

            bool rtn = true;
            EventLog cEventLog = null;
            try
            {
                string strLogMsg = strLogText + Environment.NewLine;
                if (!string.IsNullOrEmpty(strJobPath))
                {
                    strLogMsg = strLogMsg + Environment.NewLine + "Job/File: " + strJobPath;
                }

                // The batch id is looked up by the job file's name without extension, so a path
                // ending in Orders.job looks under the Orders job key.
                string strBatchId = GetLastBatch(Path.GetFileNameWithoutExtension(strJobPath));
                strLogMsg += Environment.NewLine;
                if (!string.IsNullOrEmpty(strBatchId))
                    strLogMsg = strLogMsg + Environment.NewLine + "Batch ID: " + strBatchId;
                else
                    strLogMsg = strLogMsg + Environment.NewLine + "No Batch In Progress";

                cEventLog = new EventLog("Application");
                // The event source is the OEM name plus " Service", the same text the installer
                // uses as the service's display name.
                cEventLog.Source = strOEM + " Service";
                cEventLog.WriteEntry(strLogMsg, EntryType);
                cEventLog.Close();
                // Mail is sent only when it was requested and a batch id was found. A failed event
                // log write skips mail and returns false.
                if (SendLogMail & !string.IsNullOrEmpty(strBatchId))
                    rtn = SendMail(strLogMsg);
            }
            catch
            {
                if (cEventLog is not null)
                    cEventLog.Close();
                rtn = false;
            }
            return rtn;
        }

        // ---------------------------------------------------------------------

        /// <summary>
    /// enables or disables job: on->true, off->false
    /// </summary>
    /// <param name="JobName"></param>
    /// <param name="JobEnabled"></param>
    /// <remarks></remarks>
        public static void EnableDisableJob(string JobName, bool JobEnabled)
        {
            // this helps to set OFF a job without deleting the job file - the service.jobs will ignore and remove the job
            My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\VB and VBA Program Settings\" + strOEM);
            // JobEnabled is stored as "True" or "False" under the user's per-job program settings,
            // keyed by the OEM name and then the job name.
            My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\VB and VBA Program Settings\" + strOEM + "\\" + JobName).SetValue("JobEnabled", JobEnabled.ToString());
        }

        // --------------------------------------------------------------------

        /// <summary>
    /// service detects missing job files and stops itself if there are no jobs
    /// </summary>
    /// <param name="ServiceName"></param>
    /// <remarks></remarks>
        public static void JobCheck(string ServiceName)
        {
            var cJobs = new ArrayList();
            // With no Jobs key, nothing is checked or stopped; only an existing but empty key can
            // lead to the stop below.
            var tmpKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Jobs", false);
            if (tmpKey is not null)
            {
                try
                {
                    var cREGKEY_SERVICE_Jobs = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Jobs", false);
                    foreach (string strEntry in cREGKEY_SERVICE_Jobs.GetValueNames())
                        cJobs.Add(cREGKEY_SERVICE_Jobs.GetValue(strEntry));
                    if (cJobs.Count > 0)
                    {
                        int i;
                        var loopTo = cJobs.Count - 1;
                        for (i = 0; i <= loopTo; i++)
                        {
                            // A job entry may be a file or a folder, so it is reported missing
                            // only when neither exists, and the loop goes on with the remaining
                            // entries.
                            if (!System.IO.File.Exists(cJobs[i].ToString()) & !Directory.Exists(cJobs[i].ToString()))
                            {
                                AddToAppLog("Job File Is Missing (JobCheck)", cJobs[i].ToString(), EventLogEntryType.Error, true);
                            }
                        }
                    }
                    else if (string.IsNullOrEmpty(strWebServiceURL))
                    {
                        // with no jobs - stop service (unless it's connected to cloud processor)
                        AddToAppLog("There Are No Job Files To Run! Service is stopping.", string.Empty, EventLogEntryType.Error, true);
                        ServiceStop(ServiceName);
                    }
                }
                catch (Exception ex)
                {
                    AddToAppLog("Error in Job Check: " + ex.Message, string.Empty, EventLogEntryType.Error, true);
                }
            }
        }

        // ------------------------------------------------------------------

        /// <summary>
    /// stop OEMServiceName
    /// </summary>
    /// <remarks></remarks>
        public static void ServiceStop(string ServiceName)
        {
            try
            {
                // Failures are logged with the service name in the job path slot and a mail
                // request, rather than thrown to the caller.
                var ctl = new ServiceController(ServiceName);
                // STOP
                ctl.Stop();
            }
            catch (Exception ex)
            {
                AddToAppLog("Failed Stopping Service: " + ex.Message, ServiceName, EventLogEntryType.Error, true);
            }
        }

        /// <summary>
    /// delete job file path from registry
    /// </summary>
    /// <param name="ServiceName"></param>
    /// <param name="JobFilePath"></param>
    /// <remarks></remarks>
        public static bool JobDelete(string ServiceName, string JobFilePath)
        {
            // The job's registry name is the file name without extension, so Orders.job gives
            // Orders. That name is used both as the value name under Jobs and as the per-job
            // subkey.
            string strJobFileName = Path.GetFileNameWithoutExtension(JobFilePath);
            try
            {
                // The Jobs value is deleted before the per-job subkey. If the subkey is missing,
                // DeleteSubKey with true throws and the method returns false, by which time the
                // Jobs value is already gone.
                My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Jobs", true).DeleteValue(strJobFileName);
                // remove key
                My.MyProject.Computer.Registry.LocalMachine.DeleteSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + strJobFileName, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
    /// returns value stored in HKLM\services\JalnoNixService\jobs
    /// </summary>
    /// <remarks></remarks>
        public static ArrayList GetJobs(string ServiceName)
        {
            var cJobs = new ArrayList();
            // Only paths that exist as a file or a folder are returned; each missing one is logged
            // as an error with a mail request and left out of the list.
            if (My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Jobs", true) is not null)
            {
                var cREGKEY_SERVICE_Jobs = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\Jobs", true);
                foreach (string strEntry in cREGKEY_SERVICE_Jobs.GetValueNames())
                {
                    string strPath = Strings.CStr(cREGKEY_SERVICE_Jobs.GetValue(strEntry));
                    if (System.IO.File.Exists(strPath) || Directory.Exists(strPath))
                    {
                        cJobs.Add(strPath);
                    }
                    else
                        AddToAppLog("Job File Is Missing (GetJobs)", Strings.CStr(cREGKEY_SERVICE_Jobs.GetValue(strEntry)), EventLogEntryType.Error, true);
                }
            }

            return cJobs;
        }

        // --------------------------------------------------------------------

        public static void UpdateBatchInfo(string JobName, string FolderJobName = "")
        {
            string strLastBatch = string.Empty;
            string strResumeStep = string.Empty;
            // FolderJobName lets the user-side settings key differ from the service-side job key;
            // when it is empty, both use JobName.
            if (string.IsNullOrEmpty(FolderJobName))
                FolderJobName = JobName;
            // LastBatch defaults to empty and ResumeStep to "0" when absent, and these copies
            // overwrite whatever the service key held.
            strLastBatch = Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\" + strOEM + @"\" + FolderJobName, "LastBatch", ""));
            strResumeStep = Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\" + strOEM + @"\" + FolderJobName, "ResumeStep", "0"));

            Reg32.RegistryRefresh(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName);
            My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "LastBatch", strLastBatch);
            My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "ResumeStep", strResumeStep);
            Reg32.RegistryRefresh(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName);
        }

        public static string GetLastBatch(string JobName)
        {
            string strLastBatch = string.Empty;
            try
            {
                // The user's program settings take precedence, and the service key is read only
                // when the user value is empty. On an exception the message text itself is
                // returned, so callers see a non-empty value.
                strLastBatch = Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\" + strOEM + @"\" + JobName, "LastBatch", ""));
                if (string.IsNullOrEmpty(strLastBatch))
                    strLastBatch = Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "LastBatch", ""));
            }
            catch (Exception ex)
            {
                strLastBatch = ex.Message;
            }
            return strLastBatch;
        }

        // -------------------------------------------------------------------

        /// <summary>
    /// gets the registered OEM name to keep branding: if not JalnoNix it's an OEM version
    /// </summary>
    /// <returns></returns>
    /// <remarks></remarks>
        public static string GetOEM()
        {
            // Stays "JalnoNix" whenever GetValue returns null for the OEMIndexName lookup, and any
            // other result is used through its ToString.
            string strOEM = "JalnoNix";
            if (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\Registration", "OEMIndexName", null) != null)
            {
                strOEM = My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\Registration", "OEMIndexName", null).ToString();
            }

            return strOEM;
        }

        // -------------------------------------------------------------------
        /// <summary>
    /// minutes
    /// </summary>
    /// <returns></returns>
    /// <remarks></remarks>
        public static int GetWaitForExit()
        {
            // Minutes, defaulting to 60 when unparsable and floored at 1, so "0" or "-5" give 1.
            // "abc" gives 60, because a failed TryParse leaves 0, which is then reset.
            int WaitForExitMinutes = 60;
            try
            {
                if (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService", "WaitForExitMinutes", null) != null)
                {
                    bool tmpWaitForExitMinutes = int.TryParse(Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService", "WaitForExitMinutes", null)), out WaitForExitMinutes);
                    if (!tmpWaitForExitMinutes)
                    {
                        WaitForExitMinutes = 60;
                    }
                    else if (WaitForExitMinutes < 1)
                    {
                        WaitForExitMinutes = 1;
                    }
                }
            }
            catch (Exception)
            {
                return WaitForExitMinutes;
            }
            return WaitForExitMinutes;
        }

        public static DateTime ParseDate(string dateInput)
        {
            DateTime retDate;
            try
            {
                // Parses with the culture named in the service's Culture value, and an empty name
                // selects the invariant culture. Unknown culture names or unparsable text are
                // logged and handed to Strings.CDate instead.
                retDate = DateTime.Parse(dateInput, CultureInfo.GetCultureInfo(strCulture));
            }
            catch (Exception)
            {
                AddToAppLog("Date conversion error: " + dateInput, "", EventLogEntryType.Error, false);
                return Strings.CDate(dateInput);
            }

            return retDate;
        }
    }
}

/*
 * Schedules and runs one configured job for a Windows service: registry values under the service's
 * key set its frequency, path and arguments, and timers decide when to start the job's external
 * program. Interval jobs use JobTimer, which repeats at a fixed number of milliseconds. Calendar
 * jobs ("Hourly", "Daily", "Mon - Fri", "Weekly", "Monthly") first wait out a countdown from
 * Countdown on JobStartCountdownTimer, then switch to JobTimer. Each launch goes through
 * RecycleJob, StartServerProcess and RunCurrentJob. The launched process is tracked by _intPID and
 * _dtProcessStart, and its progress is written back to registry values that later ticks read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using Simple.FileFunctions;
using Microsoft.Win32;

namespace JalnoNixService
{
    public class ServiceJob
    {
        /// <summary>
        /// Millisecond spans for the timers: a day is 86,400,000, a week 604,800,000, a minute
        /// 60,000 and an hour 3,600,000.
        /// </summary>
        private const long constDay = (1000L * 60L * 60L) * 24L;
        private const long constWeek = ((1000L * 60L * 60L) * 24L) * 7L;
        private const long constMinute = (1000L * 60L);
        private const long constHour = (1000L * 60L * 60L);

        private string _strServiceName;
        /// <summary>
        /// PID of the process this job launched, or 0 when none is tracked; it is paired with
        /// _dtProcessStart so the two together identify the process.
        /// </summary>
        private int _intPID;
        private IntPtr _intHandle;
        private string _strJobPath;
        private string _strCmdArguments;
        private bool _boolEnableAppLog;
        private string _strFrequency;
        private bool _boolFrequencyDaily;
        private string _strFrequencyUnits;
        private int _intFrequencyValue;
        /// <summary>
        /// Repeat period in milliseconds for JobTimer, set by GetJobTimers for interval jobs or by
        /// Countdown for calendar jobs.
        /// </summary>
        private long _lngInterval;
        /// <summary>
        /// Part of a calendar countdown still to wait after the current JobStartCountdownTimer
        /// step; it is above 0 only when the countdown exceeds int.MaxValue ms.
        /// </summary>
        private double _dblCountdownLeft;
        /// <summary>
        /// Delay factor; the wait before a delayed start is _intJobDelay * 8 seconds, so a value of
        /// 3 waits 24,000 ms.
        /// </summary>
        private int _intJobDelay;
        /// <summary>
        /// Set by GetJobRunState when the registry RunState is 2 and cleared when a run starts or a
        /// stop is requested; RecycleJob reloads the settings while it is set.
        /// </summary>
        private bool _boolJobPaused;
        private DateTime _dateStartDate;
        private DateTime _dateStartTime;
        /// <summary>
        /// Read from the HKCU "LastCheck" value by UpdateCheckinTime, which GetJobSettings writes
        /// in this class.
        /// </summary>
        private DateTime _dateLastCheckin;
        private string _strRetriesBeforeKill;
        private int _intRetryCounter;
        private System.Timers.Timer JobTimer;
        private System.Timers.Timer JobStartCountdownTimer;
        private System.Timers.Timer JobDelayTimer;
        private System.Timers.Timer BatchStatusTimer;
        private BackgroundWorker myBgw;
        private ProcessStartInfo myProcessInfo;
        private Process myProcess;
        /// <summary>
        /// Guards StartServerProcess against overlapping launches. It stays true for the whole of a
        /// one-shot run, because that run blocks until the process exits, but only briefly for a
        /// perpetual run, which hands off to the background worker.
        /// </summary>
        private bool _boolBatchRunning;

        /// <summary>
        /// Process.StartTime throws when the process has already exited or cannot be queried; in
        /// that case DateTime.MinValue is returned, and this value is stored in _dtProcessStart.
        /// </summary>
        private static DateTime StartTimeOrMin(Process p)
        {
            try { return p.StartTime; } catch { return DateTime.MinValue; }
        }

        private bool OwnProcessRunning()
        {
            // True while the process this service launched is alive. Identified by PID and start time,
            // so a recycled PID belonging to some other process never counts.
            return SiModule.ProcessIsRunning(_intPID, _dtProcessStart);
        }
        #region ServiceProperties
        /// <summary>
        /// Setting this changes only _intPID; _dtProcessStart keeps whatever value it had.
        /// </summary>
        public int ProcessID
        {
            set
            {
                _intPID = value;
            }

            get
            {
                return _intPID;
            }
        }

        /// <summary>
        /// Returned boxed as object; the value is the parsed "StartDate" registry string.
        /// </summary>
        public object StartDate
        {
            get
            {
                return _dateStartDate;
            }
        }

        public object StartTime
        {
            get
            {
                return _dateStartTime;
            }
        }

        public string Frequency
        {
            get
            {
                return _strFrequency;
            }
        }

        public bool FrequencyDaily
        {
            get
            {
                return _boolFrequencyDaily;
            }
        }

        public int FrequencyValue
        {
            get
            {
                return _intFrequencyValue;
            }
        }
        public string FrequencyUnits
        {
            get
            {
                return _strFrequencyUnits;
            }
        }
        public string JobPath
        {
            get
            {
                return _strJobPath;
            }
        } 

        public string CmdArguments
        {
            get {
                return _strCmdArguments;
            }
        }
        #endregion

        private string _strJobName = string.Empty;
        /// <summary>
        /// DateTime.MinValue whenever no launched process is being tracked.
        /// </summary>
        private DateTime _dtProcessStart = DateTime.MinValue;
        private string _strCurrentJob = string.Empty;
        /// <summary>
        /// Stays true until RunCurrentJob first launches; while true, RecycleJob does not try to
        /// end an earlier process and the interval branch in JobTimer_Elapsed never skips.
        /// </summary>
        private bool _boolJobFirstRun = true;
        private long _lngMintuesToRecycle = 1440L; // Minutes to recycle process
        private int _intRecycleDelay = 60; // Seconds before force-closing a process that will not stop (minimum 60)

        /// <summary>
        /// Keyed by full .sic file path; LoadFolder adds files it has not seen before and never
        /// removes any, so the details of a file are read once and kept.
        /// </summary>
        public Dictionary<string, JobDetails> FolderJobs = new Dictionary<string, JobDetails>();
        /// <summary>
        /// For example, 30 Minutes gives 1,800,000 ms, which is at most 3,600,000, so each run is
        /// one-shot; exactly 60 Minutes is one-shot too, while 2 Hours keeps one perpetual process.
        /// </summary>
        private bool RunsOneShot
        {
            get
            {
                // Interval jobs that repeat at most hourly start a new process each run,
                // which exits when its batch is done.
                return _boolFrequencyDaily && _lngInterval > 0L && !(_lngInterval > constHour);
            }
        }

        public string MyJobName
        {
            get
            {
                return _strJobName;
            }
        }

        #region ServiceJob
        /// <summary>
        /// The order of steps matters: handlers are attached before any timer starts,
        /// GetJobSettings fills _strJobPath before the log follows it, and GetJobTimers runs last
        /// because it needs the frequency fields.
        /// </summary>
        public ServiceJob(string JobName, int JobDelay)
        {
            //Initialize Process Watcher Timer
            JobTimer = new System.Timers.Timer();
            JobStartCountdownTimer = new System.Timers.Timer();
            JobDelayTimer = new System.Timers.Timer();
            BatchStatusTimer = new System.Timers.Timer();
            this.JobStartCountdownTimer.Elapsed += new ElapsedEventHandler(JobStartCountdownTimer_Elapsed);
            this.JobDelayTimer.Elapsed += new ElapsedEventHandler(JobDelayTimer_Elapsed);
            this.JobTimer.Elapsed += new ElapsedEventHandler(JobTimer_Elapsed);
            this.BatchStatusTimer.Elapsed += new ElapsedEventHandler(BatchStatusTimer_Elapsed);

            // Callers may pass the full job file path rather than the job name.
            // The key lookups below (FrequencyDaily, Path, EnableAppLog, ...) all expect a name.
            if (Files.IsFullPath(JobName))
            {
                // For example, "C:\Jobs\Invoice.sic" becomes "Invoice", which is the registry
                // subkey name used below.
                JobName = Path.GetFileNameWithoutExtension(JobName);
            }

            _strJobName = JobName;
            _strCurrentJob = JobName;
            _intJobDelay = JobDelay;
            // strOEM comes from SiModule; only the name is built here.
            _strServiceName = SiModule.strOEM + "Service";
            _intPID = 0;

            // A failure inside GetJobSettings is swallowed and returns false, so the job is still
            // built, with whatever fields were read before the error.
            GetJobSettings(JobName);

            // Point the service log at this job.
            ServiceLog.Follow(_strJobName, _strJobPath);
            ServiceLog.Info("Job " + _strJobName + " loaded: " + _strJobPath);

            // Every 6,000 ms this pushes the job name and current job to SiModule.UpdateBatchInfo.
            // The call after this starts either JobTimer or the countdown timer.
            BatchStatusTimer.Interval = 6000;
            BatchStatusTimer.AutoReset = true;
            BatchStatusTimer.Enabled = true;
            BatchStatusTimer.Start();

            // Setup Timers
            GetJobTimers(JobName);
        }
        #endregion

        /// <summary>
        /// Runs once for each countdown step (AutoReset is false). Only the last step reaches the
        /// run-state check and the switch to JobTimer.
        /// </summary>
        private void JobStartCountdownTimer_Elapsed(object pSender, ElapsedEventArgs pArgs)
        {
            this.JobStartCountdownTimer.Stop();
            this.JobStartCountdownTimer.Enabled = false;
            // A countdown longer than a timer can wait goes on in steps.
            if (_dblCountdownLeft > 0)
            {
                // Example: a 30-day countdown is 2,592,000,000 ms. The first step waited
                // 2,147,483,647, so this step waits the remaining 444,516,353, _dblCountdownLeft
                // drops to 0, and the next firing starts the job.
                this.JobStartCountdownTimer.Interval = Math.Min(_dblCountdownLeft, int.MaxValue);
                _dblCountdownLeft -= this.JobStartCountdownTimer.Interval;
                this.JobStartCountdownTimer.Start();
                return;
            }
            // RunState 1 means started; any other value skips this launch but still arms JobTimer
            // below, so later ticks check the state again.
            if (this.GetJobRunState() == 1)
            {
                // A delay applies only to interval jobs whose path passes the FileTypes.IsInType
                // check; every other job recycles at once.
                if ((this._intJobDelay > 0) && this._boolFrequencyDaily && FileTypes.IsInType(_strJobPath, (new string[] { "sic,xml,tmp" })))
                {
                    this.JobDelayTimer.AutoReset = false;
                    this.JobDelayTimer.Interval = _intJobDelay * 8 * 1000;
                    this.JobDelayTimer.Enabled = true;
                    this.JobDelayTimer.Start();
                }
                else
                {
                    this.RecycleJob();
                }
            }
            // From here the job repeats every _lngInterval ms: a day, an hour or a week, as
            // Countdown set it.
            this.JobTimer.Interval = this._lngInterval;
            this.JobTimer.AutoReset = true;
            this.JobTimer.Enabled = true;
            this.JobTimer.Start();
        }

        /// <summary>
        /// One-shot delay (AutoReset false): after _intJobDelay * 8 seconds it recycles the job
        /// once.
        /// </summary>
        private void JobDelayTimer_Elapsed(object pSender, ElapsedEventArgs pArgs)
        {
            this.JobDelayTimer.Stop();
            this.JobDelayTimer.Enabled = false;
            this.RecycleJob();
        }

        /// <summary>
        /// Each tick decides whether to skip or to recycle the job. Despite its name, boolRunJobNow
        /// set to true means this tick is skipped; only false leads to RecycleJob or the delay
        /// timer.
        /// </summary>
        private void JobTimer_Elapsed(object pSender, ElapsedEventArgs pArgs)
        {
            bool boolRunJobNow = false;

            // Reports status before any decision, so the batch info is refreshed even on ticks
            // that do nothing.
            SiModule.UpdateBatchInfo(_strJobName, _strCurrentJob);
            ServiceLog.Verbose("Interval timer fired for " + _strJobName);
            if (GetJobRunState() != 1)
            {
                // Every GetJobRunState call reads RunState again and, for 0 or 2, disables the job
                // once more, so this tick may repeat those side effects.
                ServiceLog.Info("Not running: job run state is " + GetJobRunState() + " rather than 1 (started).");
            }

            if (GetJobRunState() == 1)
            {
                // Each branch below sets boolRunJobNow to true to skip the launch; a branch that
                // leaves it false lets the job recycle.
                if (RunsOneShot)
                {
                    // One process per run, and it exits when the batch is done. Skip this
                    // interval while the previous run is still busy.
                    boolRunJobNow = _boolBatchRunning;
                }
                else if (_boolFrequencyDaily)
                {                                       //Compare current time to start time. If not starting time then check for last batch runs.
                    // On the first run nothing sets boolRunJobNow, so the job is recycled straight
                    // away.
                    if (!_boolJobFirstRun)
                    {
                        #region FrequencyDaily
                        UpdateCheckinTime();

                        TimeSpan diffResult;
                        DateTime diffTime = DateTime.Now;
                        // Minutes since LastCheck. For example, with a recycle limit of 10, a
                        // value of 4 skips the tick only if the owned process is alive; 0.5 always
                        // skips; 12 recycles.
                        diffResult = diffTime.Subtract(_dateLastCheckin);
                        
                        // The comparison uses the total minutes since the last check-in, across
                        // midnight and whole days.
                        if (diffResult.TotalMinutes <= _lngMintuesToRecycle)
                        {
                            // Between 1 minute and the limit, a live owned process means the job
                            // is busy, so this tick is skipped; a dead one is restarted.
                            if (diffResult.TotalMinutes > 1)               //Check to see if job is running and fire if it's not
                            {
                                if (OwnProcessRunning())
                                {                                // If application is running and it's okay 
                                    boolRunJobNow = true;
                                }
                            }
                            else
                            {
                                boolRunJobNow = true;
                            }                                                          // Treat job as running if last batch run is between 1 and 0 minutes
                        }
                        #endregion
                    }
                }
                else if (_strFrequency == "Mon - Fri")
                {
                    #region Mon -Fri
                    // On Saturday and Sunday the tick is skipped; on weekdays the job recycles.
                    if (DateTime.Now.DayOfWeek.ToString() == "Sunday" | DateTime.Now.DayOfWeek.ToString() == "Saturday")
                    {
                        boolRunJobNow = true;
                    }
                    #endregion
                }
                else if (_strFrequency == "Monthly")
                {
                    #region Monthly
                    // The job recycles only when today's day of the month equals the start date's
                    // day; every other day is skipped.
                    if (!(DateTime.Now.Day == _dateStartDate.Day))
                    {
                        boolRunJobNow = true;
                    }
                    #endregion
                }
                else if (_strFrequency == "Hourly")
                {
                    #region Hourly
                    // While the owned process is alive, the tick is skipped if its "JobRun" time
                    // is within the recycle limit; if it is older, the job is recycled.
                    if (OwnProcessRunning())
                    {
                        // "JobRun" is written by JobStatusUpadate when a process starts.
                        DateTime dtLastCheck = Strings.CDate(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + MyJobName, "JobRun", ""));
                        if (DateTime.Now.Subtract(dtLastCheck).TotalMinutes <= _lngMintuesToRecycle)  // then Therefor Processes Last Ran Within the Last (Recycle-Job Minutes)  
                        {
                            boolRunJobNow = true;
                        }
                    }
                    #endregion
                }

                // For a one-shot job in the middle of a run, _boolBatchRunning is true and the
                // tick is skipped; otherwise a launch is attempted.
                if (!boolRunJobNow)
                {
                    // Interval jobs with a delay wait _intJobDelay * 8 seconds first, so the start
                    // is offset from the tick.
                    if (this._intJobDelay > 0 && _boolFrequencyDaily)
                    {
                        this.JobDelayTimer.AutoReset = false;
                        this.JobDelayTimer.Interval = _intJobDelay * 8 * 1000;
                        this.JobDelayTimer.Enabled = true;
                        this.JobDelayTimer.Start();
                    }
                    else { 
                        RecycleJob(); 
                    }
                }
            }
            
            // Stopping and starting again restarts the full interval from this moment, so a slow
            // tick pushes the next one back.
            JobTimer.Enabled = false;
            JobTimer.Stop();
            JobTimer.Enabled = true;
            JobTimer.Start();
        }

        /// <summary>
        /// Fires every 6 seconds from the constructor onward; RequestStop does not disable it.
        /// </summary>
        private void BatchStatusTimer_Elapsed(object pSender, ElapsedEventArgs pArgs)
        {
            SiModule.UpdateBatchInfo(_strJobName, _strCurrentJob);
        }

        /// <summary>
        /// Number of one-second polls StopServerProcess makes before it forces an end; 60 at
        /// minimum.
        /// </summary>
        public int StopGraceSeconds
        {
            get { return _intRecycleDelay; }
        }

        public bool ProcessStillRunning
        {
            get { return OwnProcessRunning(); }
        }

        # region Recycle Job
        /// <summary>
        /// Returns true only when StartServerProcess reports a launch. Every guard and caught error
        /// returns false, and errors are written to the application log instead of being thrown.
        /// </summary>
        private bool RecycleJob()
        {
            try
            {
                // The path may be a single job file or a folder of jobs; the job fails only when
                // neither exists.
                if (!File.Exists(_strJobPath) && !Directory.Exists(_strJobPath))
                {
                    SiModule.AddToAppLog("Job File Is Missing (RunJob)", _strJobPath, EventLogEntryType.Error, true);
                    return false;
                }

                // Defaulting "JobRun" to now makes a missing value count as a recent run, so the
                // launch is skipped.
                if (_boolBatchRunning)
                {
                    // If the last run started within _lngMintuesToRecycle minutes, for example 5
                    // minutes ago with a limit of 10, nothing is launched.
                    DateTime dtLastBatchRun = Strings.CDate(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + MyJobName, "JobRun", DateTime.Now.ToString()));
                    if (DateTime.Now.Subtract(dtLastBatchRun).TotalMinutes <= _lngMintuesToRecycle) // then Therefor Processes Last Ran Within the Last (Recycle-Job Minutes)
                    {
                        return false;
                    }
                }

                // A previous process that is still alive is ended before the new start, so two
                // processes of this job are never tracked at once.
                if (!_boolJobFirstRun)
                {
                    // End the process this service owns (by PID and start time) if it is still running.
                    if (_intPID != 0 && OwnProcessRunning()) {
                        // This kill uses only the PID; the start-time check just above makes sure
                        // it is still the process this job launched.
                        SiModule.KillProcess(_intPID);
                        SiModule.AddToAppLog("Previous job did not terminate gracefully. Ending process and retrying." + Environment.NewLine + "Terminated Process ID: " + _intPID, _strJobPath, EventLogEntryType.Error, true);
                    }
                }

                // After a pause the registry may have changed, so the settings and timers are
                // reloaded. GetJobTimers also restarts JobTimer or the countdown.
                if (_boolJobPaused)       // Check job settings for changes when wait state is finished
                {
                    GetJobSettings(_strJobName);
                    GetJobTimers(_strJobName);
                }
                return StartServerProcess();
            }
            catch (Exception ex)
            {
                SiModule.AddToAppLog("Unexpected error during Recycle Job." + Environment.NewLine + ex.Message, _strJobName, EventLogEntryType.Error, true);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Returns 2 (paused) without the registry side effects while a paused job's own process is
        /// alive; otherwise it returns the RunState value read from the registry.
        /// </summary>
        private int GetJobRunState()
        {
            int intRunState = -1;
            // The second argument, 0, is the fallback handed to Strings.CInt; GetKey returns null
            // when the job's subkey is missing.
            intRunState = Strings.CInt(GetKey(MyJobName).GetValue("RunState"), 0);
            if (_boolJobPaused & OwnProcessRunning())
            {
                return 2;
            }

            // If previously stopped or paused, then disable.
            switch (intRunState)
            {
                // RunState 0 (stopped) disables the job on each call; 2 also marks it paused, so
                // RecycleJob later reloads the settings.
                case 0:
                    {
                        SiModule.EnableDisableJob(_strJobName, false);
                        break;
                    }

                case 2:
                    {
                        SiModule.EnableDisableJob(_strJobName, false);
                        _boolJobPaused = true;
                        break;
                    }
            }
            // Any other value, such as 1, is returned unchanged with no side effects.
            return intRunState;
        }
        private bool SetJobRunState(int NewRunState)
        {
            My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + _strJobName, "RunState", NewRunState);
            if (NewRunState == 1)
            {
                SiModule.EnableDisableJob(_strJobName, true);
            }
            else
            {
                SiModule.EnableDisableJob(_strJobName, false);
            }
            return false;
        }
        /// <summary>
        /// Picks how to launch: a perpetual single job through the background worker, a folder of
        /// jobs one after another, or a single job run to completion. It returns false if a launch
        /// is already in progress or an error was logged.
        /// </summary>
        public bool StartServerProcess()
        {
            // Check and set are not atomic, and timer handlers run on pool threads; this flag is
            // the only guard against two overlapping launches.
            if (_boolBatchRunning)
            {
                return false;
            }
            _boolBatchRunning = true;
            // Fresh objects are made for every launch, and RunCurrentJob fills the shared
            // myProcessInfo; a new worker avoids calling RunWorkerAsync on one that is still busy.
            myProcess = new Process();
            myProcessInfo = new ProcessStartInfo();

            myBgw = new BackgroundWorker();
            myBgw.DoWork += MyBgw_DoWork;

            try
            {
                string strRunJobPath = _strJobPath;
                // A perpetual run applies only to interval jobs longer than an hour whose path
                // passes the file-type check.
                if (this._boolFrequencyDaily && !RunsOneShot && FileTypes.IsInType(_strJobPath, (new string[] { "sic,xml,tmp" })))
                {
                    #region Is SIMPLE Job
                    // The check-in time is read before the launch, so the next tick measures from
                    // it.
                    UpdateCheckinTime();
                    SiModule.EnableDisableJob(_strJobName, true);
                    RunCurrentJob(strRunJobPath, true);
                    #endregion
                }
                else if (Directory.Exists(_strJobPath))
                {
                    #region Is Folder
                    //Process every SIMPLE job that is in folder
                    SiModule.AddToAppLog("Started Processing Jobs in Folder: " + DateTime.Now.ToString(), _strJobPath, EventLogEntryType.Information, false);

                    // Only .sic files in the top level of the folder are loaded; per-file details
                    // are cached in FolderJobs.
                    LoadFolder(strRunJobPath);
                    List<string> JobProcessed = new List<string>();

                    foreach (KeyValuePair<string, JobDetails> Job in FolderJobs)
                    {
                        // A job runs only when its details say it can run unattended and has
                        // files; each one runs to completion before the next starts, since
                        // RunCurrentJob waits in non-perpetual mode.
                        if (Job.Value.CanRunUnattended && Job.Value.HasFiles)
                        {
                            JobProcessed.Add(Job.Value.JobName);
                            try
                            {
                                // A failure in one job is logged and the loop goes on to the next.
                                RunCurrentJob(Job.Value.JobPath);
                            }
                            catch (Exception ex)
                            {
                                SiModule.AddToAppLog("Failed To Start Job: " + DateTime.Now.ToString() + Environment.NewLine + ex.Message, Job.Value.JobPath, EventLogEntryType.Error, true);
                            }
                        }
                    }

                    //Log list of jobs that were processed in folder
                    if (JobProcessed.Count > 0)
                    {
                        SiModule.AddToAppLog("Processed Jobs In Folder: " + DateTime.Now.ToString() + Environment.NewLine + string.Join(", ", JobProcessed), _strJobPath, EventLogEntryType.Information, false);
                    }
                    #endregion
                }
                else
                {
                    // Interval jobs of an hour or less, calendar jobs and non-.sic paths land
                    // here; only interval jobs longer than an hour pass Perpetual as true.
                    RunCurrentJob(strRunJobPath, _boolFrequencyDaily && !RunsOneShot);
                }
            }
            catch (Exception ex)
            {
                SiModule.AddToAppLog("Failed To Start Job: " + DateTime.Now.ToString() + Environment.NewLine + ex.Message, _strJobPath, EventLogEntryType.Error, true);
                return false;
            }
            finally
            {
                // Cleared even on failure, so a failed start never blocks later ticks.
                _boolBatchRunning = false;
            }
            // True means a launch was handed off; it does not tell whether the process started,
            // since a perpetual start happens later on the worker thread.
            return true;
        }

        // Launches one SIMPLE job: builds the command line, logs it, and starts the process
        // (through the background worker for perpetual runs; one-shot runs wait for the process to exit).
        // Returns the command line.
        private string RunCurrentJob(string cJob, bool Perpetual = false)
        {
            // Example: "C:\Jobs\Invoice.sic" gives /h /c:"C:\Jobs\Invoice.sic"; in perpetual mode
            // it is replaced by /v:"Invoice".
            string RunCommand = "/h /c:\"" + cJob + "\"";
            if (Perpetual) RunCommand = "/v:\"" + Path.GetFileNameWithoutExtension(cJob) + "\"";
            // The log switch from ServiceLog comes next, then any configured arguments after a
            // space.
            RunCommand += ServiceLog.SwitchFor(_strJobName);
            if (!string.IsNullOrEmpty(_strCmdArguments)) { RunCommand = RunCommand + " " + _strCmdArguments; }

            ServiceLog.Follow(_strJobName, cJob);
            ServiceLog.Info("Starting " + Path.GetFileNameWithoutExtension(cJob));
            ServiceLog.Info("Command line: " + SiModule.GetJalnoNixPath() + " " + RunCommand);

            // myProcessInfo is shared; UseShellExecute is set just before each start, as true for
            // one-shot runs and false in the worker.
            myProcessInfo.FileName = SiModule.GetJalnoNixPath();
            myProcessInfo.Arguments = RunCommand;
            // Clearing these flags here marks the job as launched, before the process is known to
            // have started.
            _boolJobPaused = false;
            _boolJobFirstRun = false;

            // Log the launch to the Application Log only for perpetual runs.
            if (_boolEnableAppLog & Perpetual)
            {
                SiModule.AddToAppLog("Job Started At: " + DateTime.Now.ToString() + Environment.NewLine + "Command Line: " + myProcessInfo.FileName + " " + myProcessInfo.Arguments.ToString(), _strJobPath, EventLogEntryType.Information, false);
            }

            // The registry is refreshed before and after the "LastJob" write, so other readers see
            // the current value.
            Reg32.RegistryRefresh(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + _strJobName);
            My.MyProject.Computer.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + _strJobName, "LastJob", Path.GetFileName(cJob));
            Reg32.RegistryRefresh(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + _strJobName);

            // Perpetual: returns at once, and the PID is recorded later on the worker thread.
            // One-shot: blocks this thread until the process exits or the watchdog ends it.
            if (Perpetual)
            {
                // The worker starts the process and records the PID.
                myBgw.RunWorkerAsync(myProcessInfo);
            }
            else
            {
                // One-shot runs start the process and wait for it to exit under the watchdog.
                myProcessInfo.UseShellExecute = true;
                // _dtProcessStart is read right after the start, so OwnProcessRunning can tell
                // this process from a later one that reuses the PID.
                myProcess = Process.Start(myProcessInfo);
                _intPID = myProcess.Id;
                _dtProcessStart = StartTimeOrMin(myProcess);
                JobStatusUpadate(DateTime.Now, _strJobName, _intPID);
                _strCurrentJob = Path.GetFileName(cJob);

                try
                {
                    // ChildWatchdog.WaitForExit returns true when it had to end the process.
                    if (ChildWatchdog.WaitForExit(myProcess, _strJobName))
                    {
                        // The watchdog ended an unresponsive run; record it so the next run is understood to be a retry.
                        SiModule.AddToAppLog("Ended an unresponsive run of " + Path.GetFileName(cJob) + " (process " + _intPID.ToString() + "). The job will run again at its next interval.",
                                             _strJobPath, EventLogEntryType.Warning, false);
                    }
                }
                finally
                {
                    // No process is running for this job any more.
                    _intPID = 0;
                    // Resetting the pair makes OwnProcessRunning false, so a later RecycleJob does
                    // not try to kill it.
                    _dtProcessStart = DateTime.MinValue;
                }
            }

            return RunCommand;
        }

        /// <summary>
        /// Runs on a background-worker thread and returns once the process has started; it does not
        /// wait for the process to exit.
        /// </summary>
        private void MyBgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Check the start information first; an exception on this thread would go unseen.
            ProcessStartInfo pInfo = e.Argument as ProcessStartInfo;
            if (pInfo == null)
            {
                ServiceLog.Error("Nothing to launch - the job was started with no process information.");
                return;
            }

            try
            {
                // Perpetual starts run without the shell, unlike the one-shot path.
                pInfo.UseShellExecute = false;

                myProcess = Process.Start(pInfo);
                if (myProcess == null)
                {
                    // Start can return null without throwing. The pid stays 0 so the next pass retries
                    // rather than declaring a phantom process "running".
                    ServiceLog.Error("Could not start " + pInfo.FileName + " - the system returned no process.");
                    return;
                }

                // These fields are written from the worker thread while timer threads read them
                // through OwnProcessRunning.
                _intPID = myProcess.Id;
                _dtProcessStart = StartTimeOrMin(myProcess);
                ServiceLog.Info("Launched process " + _intPID + ": " + pInfo.FileName + " " + pInfo.Arguments);

                // Records "JobRun" and "JobPID" in the registry; the Hourly and batch-running
                // checks read "JobRun" back.
                JobStatusUpadate(DateTime.Now, _strJobName, _intPID);
            }
            catch (Exception ex)
            {
                ServiceLog.Error("Could not start " + pInfo.FileName + " " + pInfo.Arguments + " - " + ex.Message);
            }
        }

        /// <summary>
        /// The process keeps running; only the timers and the job's enabled state change.
        /// BatchStatusTimer keeps firing.
        /// </summary>
        public void RequestStop()
        {
            // Ask the job to stop without killing it: stop the timers and disable the job.
            this.JobTimer.Enabled = false;
            this.JobStartCountdownTimer.Enabled = false;
            this.JobDelayTimer.Enabled = false;
            // Clearing the paused flag keeps RecycleJob from reloading the settings later.
            SiModule.EnableDisableJob(_strJobName, false);
            _boolJobPaused = false;

            ServiceLog.Follow(_strJobName, _strJobPath);
            ServiceLog.Info("Stop requested. The job finishes the batch it is in before quitting.");
        }

        /// <summary>
        /// Returns true only when it killed a live owned process; false when there was nothing to
        /// end or the kill threw.
        /// </summary>
        public bool TerminateIfRunning()
        {
            // Last resort, after StopGraceSeconds: a job that does not stop on its own is ended and logged.
            try
            {
                if (!OwnProcessRunning()) return false;

                ServiceLog.Follow(_strJobName, _strJobPath);
                ServiceLog.Warn("Did not stop within " + _intRecycleDelay + " seconds - ending process " + _intPID + ".");
                // Only the PID is passed to KillProcess; the start-time check happens in the line
                // above.
                SiModule.KillProcess(_intPID);
                SiModule.AddToAppLog("Job did not stop within " + _intRecycleDelay + " seconds. Terminated process ID: " + _intPID,
                                     _strJobPath, EventLogEntryType.Warning, false);
                return true;
            }
            catch (Exception ex)
            {
                ServiceLog.Error("Could not end process " + _intPID + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Blocks the caller for up to _intRecycleDelay seconds; with the minimum of 60, that is
        /// about a minute of one-second polls before a forced end.
        /// </summary>
        public bool StopServerProcess()
        {
            // Whole-stop in one call: ask, wait out the grace period, then end anything left.
            RequestStop();
            for (int i = 0; i < _intRecycleDelay && ProcessStillRunning; i++)
            {
                Thread.Sleep(1000);
            }
            TerminateIfRunning();
            // True when no owned process is left after the forced end.
            return !ProcessStillRunning;
        }

        #region JobSettings

        /// <summary>
        /// Loads every setting from the job's registry key. If any read throws, false is returned,
        /// the fields read before the error keep their new values and the rest keep their old ones.
        /// </summary>
        private bool GetJobSettings(string JobName)
        {

            try
            {
                // GetKey returns null for a missing subkey; the GetValue call that follows then
                // throws, and the catch below returns false.
                RegistryKey key = GetKey(JobName);

                // The Strings and SiModule conversions turn the raw registry objects into typed
                // fields; the frequency fields feed GetJobTimers and Countdown.
                _strFrequency = Strings.CStr(key.GetValue("Frequency"));
                _boolFrequencyDaily = Strings.CBool(key.GetValue("FrequencyDaily"));
                _strFrequencyUnits = Strings.CStr(key.GetValue("FrequencyUnits"));
                _intFrequencyValue = Strings.CInt(key.GetValue("FrequencyValue"), 0);
                _strJobPath = Strings.CStr(key.GetValue("Path"));
                _dateStartDate = SiModule.ParseDate(Strings.CStr(key.GetValue("StartDate")));
                _dateStartTime = SiModule.ParseDate(Strings.CStr(key.GetValue("StartTime")));
                _strCmdArguments = Strings.CStr(key.GetValue("CmdArguments"));
                _boolEnableAppLog = Strings.CBool(key.GetValue("EnableAppLog"));
                _strRetriesBeforeKill = Strings.CStr(key.GetValue("RetriesBeforeKill"));

                // Floor on the stop grace period, so a busy job is still given time to finish.
                if (_intRecycleDelay < 60) _intRecycleDelay = 60;

                // "RetriesBeforeKill" sets the recycle limit in minutes. Empty, negative,
                // non-numeric or zero falls back to 10, so "0" and "abc" both give 10, while "30"
                // gives 30.
                if (string.IsNullOrEmpty(_strRetriesBeforeKill))
                {
                    _lngMintuesToRecycle = 10L;
                }
                else if (Strings.CInt(_strRetriesBeforeKill, -1) >= 0)
                {
                    _lngMintuesToRecycle = Strings.CInt(_strRetriesBeforeKill, 0);
                    if (_lngMintuesToRecycle == 0L) { _lngMintuesToRecycle = 10L; }
                }
                else { _lngMintuesToRecycle = 10L; }

                // The email flag is refreshed as a shared SiModule setting on every load.
                SiModule.boolEmailEnabled = SiModule.IsEmailEnabled();
                // "LastCheck" is written under HKCU here; UpdateCheckinTime reads it back as the
                // check-in that the daily tick measures from.
                My.MyProject.Computer.Registry.SetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\" + SiModule.strOEM + @"\" + _strJobName, "LastCheck", DateTime.Now.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Interval jobs get a repeating JobTimer right away; calendar jobs get a one-shot
        /// countdown to their first start.
        /// </summary>
        private void GetJobTimers(string JobName)
        {
            // Timers

            if (this._boolFrequencyDaily == true)
            {
                // A zero or negative value falls back to one minute, so JobTimer never gets a zero
                // interval from it.
                if (_intFrequencyValue <= 0) { 
                    _lngInterval = constMinute; // If our frequency is zero then just set one minute interval to avoid error
                }
                else { 
                    // Units other than "Minutes" or "Hours" leave _lngInterval as it was.
                    switch (_strFrequencyUnits ?? "")
                    {
                        case "Minutes":
                            {
                                // Example: 15 Minutes gives 15 * 60,000 = 900,000 ms; 2 Hours
                                // gives 7,200,000 ms.
                                this._lngInterval = this._intFrequencyValue * constMinute;
                                break;
                            }
                        case "Hours":
                            {
                                this._lngInterval = this._intFrequencyValue * constHour;
                                break;
                            }
                    }
                }

                JobTimer.Interval = _lngInterval;
                JobTimer.AutoReset = true;
                JobTimer.Enabled = true;
                JobTimer.Start();

                // The first JobTimer tick comes one full interval after now, not at once.
                ServiceLog.Info("Running every " + _intFrequencyValue + " " + _strFrequencyUnits + "; first run at " + DateTime.Now.AddMilliseconds(_lngInterval).ToString("yyyy-MM-dd HH:mm:ss")
                                + (RunsOneShot ? "; a new process each run, exiting when its batch is done" : "; one process kept running between batches"));
            }
            else
            {
                // Countdown also sets _lngInterval to the repeat period that
                // JobStartCountdownTimer_Elapsed uses afterward.
                double countdown = Countdown(DateTime.Now);
                // A timer waits at most int.MaxValue ms (24.8 days): a later start is reached in
                // steps (see JobStartCountdownTimer_Elapsed).
                _dblCountdownLeft = countdown - Math.Min(countdown, int.MaxValue);
                // Example: a 10-day countdown of 864,000,000 ms fits in one step, so
                // _dblCountdownLeft is 0.
                JobStartCountdownTimer.Interval = Math.Min(countdown, int.MaxValue);

                // AutoReset is false because the elapsed handler arms each further step itself.
                JobStartCountdownTimer.AutoReset = false;
                JobStartCountdownTimer.Enabled = true;
                JobStartCountdownTimer.Start();
                ServiceLog.Info("Scheduled to run at " + DateTime.Now.AddMilliseconds(countdown).ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Milliseconds from now to a scheduled job's first start, by its frequency; sets the
        /// repeat interval that follows it.
        /// </summary>
        internal double Countdown(DateTime now)
        {
            // A frequency not matched below returns 0 with a one-day interval.
            double countdown = 0;
            // One day is the default repeat; "Hourly" and "Weekly" replace it.
            this._lngInterval = constDay;
            TimeSpan diffResult;
            // Difference in time of day between the start time and now. Negative means today's
            // start time has passed; for example, a start at 08:00 with now at 10:00 gives -2
            // hours.
            TimeSpan diffTime = this._dateStartTime.TimeOfDay;
            diffResult = diffTime.Subtract(now.TimeOfDay);
            // Whole days until the start date, floored at 0 once the date has passed.
            TimeSpan diffStartDate = this._dateStartDate.Date - now.Date;
            if (diffStartDate.TotalDays < 0.0) {
                diffStartDate = new TimeSpan(0);
            }

            switch (_strFrequency ?? "")
            {
                // Example: start time 08:15:30, now 10:40, start date passed. diffResult is
                // negative, so the candidate is 10:15:30, which has passed, so it becomes
                // 11:15:30, and the countdown is 35 minutes 30 seconds.
                case "Hourly":
                    {
                        this._lngInterval = constHour;
                        // A start time still ahead today (such as 08:15:30 at 07:00) is used as it
                        // is, giving 1 hour 15 minutes 30 seconds.
                        if (diffResult.TotalMilliseconds <= 0.0)
                        {
                            DateTime nextJobRunStartDateTime = now;
                            // Keeps the current hour and takes the minute and second from the
                            // start time.
                            nextJobRunStartDateTime = new DateTime(nextJobRunStartDateTime.Year, nextJobRunStartDateTime.Month, nextJobRunStartDateTime.Day, nextJobRunStartDateTime.Hour, this._dateStartTime.Minute, this._dateStartTime.Second);
                            
                            if (nextJobRunStartDateTime <= now) {
                                nextJobRunStartDateTime = nextJobRunStartDateTime.AddHours(1);
                            }
                            diffResult = nextJobRunStartDateTime.Subtract(now);
                        }
                        
                        countdown = diffResult.TotalMilliseconds;

                        // A start date in the future replaces the hourly result with days *
                        // 86,400,000 plus the time-of-day difference, so the first run lands at
                        // the start time on the start date.
                        if (diffStartDate.TotalDays > 0.0) {
                            diffTime = this._dateStartTime.TimeOfDay;
                            diffResult = diffTime.Subtract(now.TimeOfDay);
                            countdown = (diffStartDate.TotalDays * 86400000.0) + diffResult.TotalMilliseconds;
                        }
                        // Logs the time-of-day difference in milliseconds, which for a past start
                        // time differs from the countdown.
                        SiModule.AddToAppLog("Job delay: " + diffResult.TotalMilliseconds, _strJobName, EventLogEntryType.Information, false);
                        break;
                    }
                // Daily. Run Every Day
                case "Daily":
                    {
                        // Example: start 08:00 three days ahead, now 10:00: -7,200,000 + 3 *
                        // 86,400,000 = 252,000,000 ms, which is 08:00 on the start date.
                        if (diffResult.TotalMilliseconds >= 0.0 | diffStartDate.TotalDays != 0.0)
                        { //If the start time has not yet been met then...
                            countdown = diffResult.TotalMilliseconds + diffStartDate.TotalDays * 8.64E+07;
                        }
                        else
                        {
                            // Start date reached and today's time passed: 86,400,000 - 7,200,000 =
                            // 79,200,000 ms, so the job runs tomorrow at 08:00.
                            countdown = 8.64E+07 + diffResult.TotalMilliseconds;
                        }
                        break;
                    }
                case "Mon - Fri":
                    {
                        // Only the weekday and the time of day decide this case. Every branch
                        // below lands on today, if the time is still ahead on a weekday, or on the
                        // next weekday at the start time.
                        switch (now.DayOfWeek.ToString() ?? "")
                        {
                            // If today is friday and we've past the job interval then wait until monday
                            case "Friday":
                                {
                                    if (diffResult.TotalMilliseconds < 0.0)
                                    {
                                        // Friday after the start time: two whole days plus the
                                        // rest of a day until the start time, which reaches
                                        // Monday.
                                        countdown = 2 * 8.64E+07 + (8.64E+07 + diffResult.TotalMilliseconds);
                                    }
                                    else
                                    {
                                        countdown = diffResult.TotalMilliseconds;
                                    }
                                    break;
                                }
                            // If today is Saturday then wait until Monday
                            case "Saturday":
                                {
                                    if (diffResult.TotalMilliseconds < 0.0)
                                    {
                                        // Saturday after the start time: one day plus the rest of
                                        // a day until the start time, which is again Monday.
                                        countdown = 8.64E+07 + (8.64E+07 + diffResult.TotalMilliseconds);
                                    }
                                    else
                                    {
                                        // Saturday before the start time: two days ahead, which is
                                        // Monday at the start time.
                                        countdown = 2 * 8.64E+07 + diffResult.TotalMilliseconds;
                                    }
                                    break;
                                }
                            // If today is Sunday then wait until Monday
                            case "Sunday":
                                {
                                    if (diffResult.TotalMilliseconds < 0.0)
                                    {
                                        // Sunday, whether before or after the start time, gives
                                        // one day plus the time-of-day difference, which is Monday
                                        // at the start time.
                                        countdown = 8.64E+07 + diffResult.TotalMilliseconds;
                                    }
                                    else
                                    {
                                        countdown = 8.64E+07 + diffResult.TotalMilliseconds;
                                    }
                                    break;
                                }
                            default:
                                {
                                    if (diffResult.TotalMilliseconds < 0.0)
                                    {
                                        // A weekday after the start time waits until tomorrow at
                                        // the same time; before it, the job runs later today.
                                        countdown = 8.64E+07 + diffResult.TotalMilliseconds;
                                    }
                                    else
                                    {
                                        countdown = diffResult.TotalMilliseconds;
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                // weekly
                case "Weekly":
                    {
                        // Weekly repeat of 604,800,000 ms after the first run.
                        this._lngInterval = constWeek;

                        // Days until the start date's weekday, from 0 to 7 (7: today, its time
                        // passed). For example, from Friday (5) to Tuesday (2) is -3 + 7 = 4 days.
                        var tempDay = (int)_dateStartDate.DayOfWeek - (int)now.DayOfWeek;
                        // Today is the day but its time has passed: next week.
                if (tempDay < 0 || (tempDay == 0 && diffResult.TotalMilliseconds < 0.0)) { tempDay = tempDay + 7; }

                        // Both branches come to tempDay * 86,400,000 plus the time-of-day
                        // difference. Example from the comment above with start 08:00 and now
                        // 10:00: 4 days - 2 hours, which is Tuesday at 08:00.
                        if (diffResult.TotalMilliseconds < 0.0)
                        {
                            countdown = (tempDay-1) * constDay + (8.64E+07 + diffResult.TotalMilliseconds);
                        }
                        else
                        {
                            countdown = tempDay * constDay + diffResult.TotalMilliseconds;
                        }

                        break;
                    }
                // monthly
                case "Monthly":
                    {
                        // Example: start day 20, now the 12th: 8 days plus the time-of-day
                        // difference.
                        var tempDay = this._dateStartDate.Day - now.Day;
                        
                        // Wraps past the end of the month. For example, with start day 5 on
                        // the 28th of a 30-day month: 30 - 28 + 5 = 7 days.
                        // Today is the day but its time has passed: next month.
                if (tempDay < 0 || (tempDay == 0 && diffResult.TotalMilliseconds < 0.0)) { tempDay = System.DateTime.DaysInMonth(now.Year, now.Month) - now.Day + this._dateStartDate.Day; }

                        // If we've past the job interval time, wait for the next day
                        if (diffResult.TotalMilliseconds < 0.0)
                        {
                            // As in the weekly case, both branches give tempDay days plus the
                            // time-of-day difference from now.
                            countdown = (tempDay - 1) * constDay + (8.64E+07 + diffResult.TotalMilliseconds);
                        }
                        else
                        {
                            countdown = tempDay * constDay + diffResult.TotalMilliseconds;
                        }

                        break;
                    }
            }

            // Milliseconds, which may be larger than int.MaxValue; GetJobTimers splits it into
            // timer-sized steps.
            return countdown;
        }

        private long GetCountdownInterval(int ExtraInterval = 0)
        {
            long temp;
            TimeSpan diffResult;
            TimeSpan diffTime = this._dateStartTime.TimeOfDay;
            diffResult = diffTime.Subtract(DateTime.Now.TimeOfDay);
            _ = this._dateStartDate.Date - DateTime.Now.Date;
           
            if (diffResult.TotalMilliseconds < 0.0)
            {
                temp = (long)Math.Round(diffResult.TotalMilliseconds + 8.64E+07);
            }
            else
            {
                temp = (long)Math.Round(diffResult.TotalMilliseconds);
            }
            return temp;
        }

        /// <summary>
        /// If "LastCheck" is missing, the default of now gives a check-in 0 minutes old.
        /// </summary>
        private void UpdateCheckinTime()
        {
            _dateLastCheckin = Strings.CDate(Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\" + SiModule.strOEM + @"\" + _strJobName, "LastCheck", DateTime.Now.ToString()));
        }

        /// <summary>
        /// Refreshes, then opens the job's subkey writable; null is returned when it does not
        /// exist.
        /// </summary>
        private RegistryKey GetKey(string JobName)
        {
            // read as the configuration program (010) last wrote it
            Reg32.RegistryRefresh(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName);
            return My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, true);
        }

        /// <summary>
        /// Writes the start time to "JobRun" (or the retry count when Retry &gt; 0) together with
        /// the PID, keeping the previous "JobRun" as "JobRunPrevious".
        /// </summary>
        private void JobStatusUpadate(DateTime StartTime, string JobName, int PID, int Retry = 0)
        {
            string strInputValue;
            Reg32.RegistryRefresh(@"SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName);
            // if zero then set to default time
            if (Retry > 0)
                strInputValue = Retry.ToString();
            else
            {
                // The old "JobRun" is copied before it is overwritten, so the previous run date
                // survives a long-running process.
                strInputValue = StartTime.ToString();
                // Current job run value should be the previous run date in case we have a process that runs for a long time and recycles the service
                try
                {
                    string oldJobRunDate = Strings.CStr((My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "JobRun", "")));
                    Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "JobRunPrevious", oldJobRunDate);
                }
                catch (Exception)
                {
                    // If the copy fails, nothing more is written, so "JobRun" and "JobPID" keep
                    // their old values.
                    return;
                }
            }

            try
            {
                // JobRun is stored as DateTime.ToString text and parsed back by Strings.CDate in
                // the recycle checks.
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "JobRun", strInputValue);
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService\" + JobName, "JobPID", PID.ToString());
                // An empty current job is reported after each start.
                SiModule.UpdateBatchInfo(JobName, "");
            }
            catch (Exception)
            {
                // ignore job status update failures
            }
        }
        #endregion

        #region FolderJob Functions

        /// <summary>
        /// Errors while listing the folder are swallowed, so an unreadable folder yields no new
        /// jobs and the run logs none as processed.
        /// </summary>
        private void LoadFolder(string folderPath)
        {
            try
            {
                // "*.sic" matches only the top-level directory, because no search option is given.
                foreach (string jobFile in Directory.GetFiles(folderPath, "*.sic"))
                {
                    // Files already in the cache are skipped, so their details are not read again.
                    if (!FolderJobs.ContainsKey(jobFile)) { FolderJobs.Add(jobFile, GetJobDetails(jobFile)); };
                }
            }
            catch { }
        }


        /// <summary>
        /// Reads one .sic file's XML into a JobDetails record. Any error, such as bad XML or a
        /// missing node, returns the record with only the fields set before it.
        /// </summary>
        private JobDetails GetJobDetails(string JobFile)
        {
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            System.Xml.XmlNode node;
            JobDetails job = new JobDetails();
            try
            {
                // A load failure leaves even JobPath and JobName unset on the returned record.
                xDoc.Load(JobFile);

                job.JobPath = JobFile;
                job.JobName = Path.GetFileNameWithoutExtension(JobFile);

                // SelectSingleNode returns null for a missing node, and .InnerText then throws;
                // for example, without PRE-INDEX_BATCH the record keeps its path and name but
                // CanRunUnattended stays false.
                node = xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/INDEX/PRE-INDEX_BATCH"); job.PreIndex = Strings.CBool(node.InnerText);
                job.CanRunUnattended = UnattendedJob.CanRun(JobFile);
                node = xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/BATCH/INPUT"); job.InputPath = Folders.ReplaceDefaultSpecialFolders(node.InnerText, JobFile);
                node = xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/BATCH/OUTPUT"); job.OutputPath = Folders.ReplaceDefaultSpecialFolders(node.InnerText, JobFile);
                node = xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/BATCH/RECURSE_SUBFOLDERS"); job.Subfolders = Strings.CBool(node.InnerText);

                // Input and output paths have default special folders expanded, relative to the
                // job file, by Folders.ReplaceDefaultSpecialFolders.
                return job;
            }
            catch { return job; }
        }                                                  
        #endregion

    }
}

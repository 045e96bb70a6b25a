/*
 * Polls a web job source for work and runs each job it hands out through the local program, one at
 * a time. A one-shot timer fires myTimer_Elapsed, which switches the timer off, asks the WebJob
 * client for a job path and, when one arrives, hands it to the background worker. The worker
 * starts the program, waits for it and closes or kills it if it overruns. Its completion handler
 * re-arms the timer. When no job was launched, the elapsed handler re-arms the timer itself.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Timers;

namespace JalnoNixService
{
    public class ServiceWebJob
    {
        private System.Timers.Timer myTimer;
        private BackgroundWorker myWorker;
        private Simple.WebJob.WebJob myWebJob;
        /// <summary>
        /// Only the first GetJob failure goes to the application event log; later failures are
        /// written to the web service log file alone, so a source that stays unreachable does not
        /// flood the event log.
        /// </summary>
        private bool myFirstEx = true;

        public ServiceWebJob()
        {
            WriteWebServiceLog("Connecting to service: " + SiModule.GetWebServiceURL());
            WriteWebServiceLog("Service is running: " + Convert.ToString(SiModule.GetWebServiceStatus(SiModule.GetWebServiceURL())));
            myWebJob = new Simple.WebJob.WebJob();
            myWebJob.Url = SiModule.GetWebServiceURL();
            myWorker = new BackgroundWorker();
            myWorker.DoWork += myWorker_DoWork;
            myWorker.RunWorkerCompleted += myWorker_RunWorkerCompleted;
            // GetPollingInterval returns seconds, so a stored value of 30 gives a 30,000 ms
            // interval. AutoReset false makes each arming fire only once, and re-arming is left to
            // the handlers.
            myTimer = new System.Timers.Timer(GetPollingInterval() * 1000);
            myTimer.Elapsed += (_, __) => myTimer_Elapsed();
            myTimer.AutoReset = false;
            myTimer.Enabled = true;
        }

        // ----------------------------------------------------------------------

        private void myTimer_Elapsed()
        {
            bool boolJobWasLaunched = false;
            {
                WriteWebServiceLog("OFF - Timer elapsed");
                // Stopping the timer first keeps a second tick from arriving while this one
                // fetches a job or while the launched job runs.
                TimerOff();
                // if not already busy, ...
                if (myWorker.IsBusy)
                {
                    WriteWebServiceLog("OFF - Worker is busy");
                }
                else
                {
                    string strJobFilePath = "";
                    try
                    {
                        // get job (if left with no pending, webservice closes)
                        strJobFilePath = myWebJob.GetJob();
                        // Once the worker starts, the timer stays off until
                        // myWorker_RunWorkerCompleted turns it back on, so only one job runs at a
                        // time.
                        if (!string.IsNullOrEmpty(strJobFilePath))
                        {
                            // call JalnoNix to run job (asynchronously)
                            boolJobWasLaunched = true;
                            myWorker.RunWorkerAsync(strJobFilePath);
                        }
                        else
                        {
                            WriteWebServiceLog("OFF - No pending jobs");
                        }
                    }
                    catch (Exception exception)
                    {
                        // log event
                        if (myFirstEx)
                        {
                            SiModule.AddToAppLog("JalnoNix Web Service" + Environment.NewLine + exception.Message, "", EventLogEntryType.Error, false);
                            myFirstEx = false;
                        }

                        WriteWebServiceLog("ON - Error GetJob(): " + exception.Message);
                        // switch on timer
                        TimerOn();
                    }
                }

                // if no job was launched, switch on timer
                if (!boolJobWasLaunched)
                {
                    // Reached for an empty job path, a busy worker or a failed GetJob. In the last
                    // case the catch block has already re-armed the timer, and this call repeats
                    // it.
                    WriteWebServiceLog("ON - Timer enabled");
                    TimerOn();
                }
            }
        }
        // ---------------------------------------------------------------------

        public string WebServiceURL
        {
            get
            {
                return SiModule.GetWebServiceURL();
            }
        }

        public bool IsWebServiceRunning
        {
            get
            {
                return SiModule.GetWebServiceStatus(WebServiceURL);
            }
        }

        // ----------------------------------------------------------------------
        private void TimerOn()
        {
            myTimer.Enabled = true;
            myTimer.Start();
        }

        // ----------------------------------------------------------------------
        private void TimerOff()
        {
            myTimer.Enabled = false;
            myTimer.Stop();
        }

        // ----------------------------------------------------------------------
        // worker do work - call JalnoNix.exe
        private void myWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An argument naming an existing file is passed as /c:"path", quoted so paths with
                // spaces survive; anything else is passed to the program verbatim.
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = SiModule.GetJalnoNixPath();
                // if arg is a job file
                if (System.IO.File.Exists(e.Argument.ToString()))
                    info.Arguments = @"/c:""" + e.Argument.ToString() + @"""";
                else
                    info.Arguments = e.Argument.ToString();
                WriteWebServiceLog("OFF - Worker do work: " + info.Arguments);
                var myProcess = Process.Start(info);
                myProcess.WaitForInputIdle();
                // GetWaitForExit is in minutes, so the default 60 gives 60 × 60 × 1000 = 3,600,000
                // ms. A program still running after that is asked to close its main window if it
                // responds, and otherwise killed.
                myProcess.WaitForExit(SiModule.GetWaitForExit() * 60 * 1000);
                if (!myProcess.HasExited)
                {
                    if (myProcess.Responding)
                        myProcess.CloseMainWindow();
                    else
                        myProcess.Kill();
                }
            }
            catch (Exception exc)
            {
                // log event
                SiModule.AddToAppLog("Error launching web service job" + System.Environment.NewLine + exc.Message + System.Environment.NewLine + exc.InnerException?.Message, e.Argument.ToString(), EventLogEntryType.Warning, false);
            }
        }

        // ----------------------------------------------------------------------
        // worker completed - timer on
        private void myWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The timer is expected to be off here, because myTimer_Elapsed left it off when it
            // launched the job; an already enabled timer is only logged, not started again.
            if (!myTimer.Enabled)
            {
                WriteWebServiceLog("ON - Run worker completed");
                TimerOn();
            }
            else
            {
                WriteWebServiceLog("Timer is enabled - Run worker completed - Should never happened");
            }
        }
        // ---------------------------------------------------------------------

        private int GetPollingInterval()
        {
            // The interval is in seconds. It is 5 by default and when the registry value is
            // unparsable, and it is raised to 5 when smaller, so "2" gives 5 and "30" gives 30.
            // The reset after a failed TryParse is needed because TryParse sets the out value to
            // 0.
            int PollingInterval = 5;
            try
            {
                if (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService", "PollingInterval", null) != null)
                {
                    bool tmpPollingInterval1 = int.TryParse(Simple.FileFunctions.Strings.CStr(My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\JalnoNixService", "PollingInterval", null)), out PollingInterval);
                    if (!tmpPollingInterval1)
                    {
                        PollingInterval = 5;
                    }
                    else if (PollingInterval < 5)
                    {
                        PollingInterval = 5;
                    }
                }
            }
            catch (Exception)
            {
                return PollingInterval;
            }
            return PollingInterval;
        }

        // ----------------------------------------------------------------------
        private void WriteWebServiceLog(string Message)
        {
            // One file per day, named from the short date pattern with slashes turned into dashes,
            // is appended to under the common application data folder. Any write failure is
            // swallowed, so logging never interrupts polling.
            string strPath = "WebService_Log_" + DateTime.Now.ToString("d").Replace("/", "-") + ".txt";
            StreamWriter stm = null;
            try
            {
                stm = new StreamWriter(Path.Combine(SiModule.GetAppDataPath(), "Fabrikam Labs", "JalnoNix", strPath), true);
                stm.WriteLine(DateTime.Now.ToString() + " -- " + Message);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (stm is not null)
                {
                    stm.Flush();
                    stm.Dispose();
                }
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using JalnoNixService.My;
using System.Timers;
using Simple.FileFunctions;

namespace JalnoNixService
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class SiService : ServiceBase
    {

        public SiService() : base()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

        }
        protected override void OnStart(string[] args)
        {
            Diag.RunningAsService = true;

            // This initial check runs before boolFirstJobCheck is reset, so only later timer
            // checks see it as false.
            SiModule.JobCheck("JalnoNixService");

            // Reset this one so that if a new job eg one with @Once = T
            // gets added, it will be added
            SiModule.boolFirstJobCheck = false;

            // Start an instance of Webservice so we can send 
            // feedback
            if (!string.IsNullOrEmpty(SiModule.strWebServiceURL))
            {
                // Without a configured URL, myWebJob is left as it was.
                SiModule.myWebJob = new ServiceWebJob();
            }

            // Install a timer to check for new files, removed files, and altered settings
            // Every 15 seconds
            Timer JobWatchTimer = new Timer();
            // System.Timers raises Elapsed on a thread-pool thread, so the first check can overlap
            // the job loading below.
            JobWatchTimer.Elapsed += delegate { SiModule.JobCheckTimerElapsed(); };
            JobWatchTimer.Interval = 15000;
            JobWatchTimer.AutoReset = true;
            JobWatchTimer.Start();

            // Extract Job names from collection
            var AL = new System.Collections.ArrayList();
            AL = SiModule.GetJobs("JalnoNixService");

            // Get validated culture or default to en-US
            if (!string.IsNullOrEmpty(SiModule.strCulture))
            {
                try
                {
                    System.Globalization.CultureInfo sCulture = new System.Globalization.CultureInfo(SiModule.strCulture);

                    // The invariant culture has an empty Name and falls back to en-US; a name that
                    // fails to construct leaves strCulture unchanged.
                    if (sCulture.Name.Length > 0)
                        SiModule.strCulture = sCulture.Name;
                    else
                        SiModule.strCulture = "en-US";

                }
                catch
                {
                }
            }
            else
                SiModule.strCulture = "en-US";

            // Load a wrapper class for each job
            for (int i = 0, loopTo = AL.Count - 1; i <= loopTo; i++)
            {
                // this won't have path information if started as a service
                var strJobFile = AL[i].ToString();
                // Only files of type sic, xml or tmp keep their path; anything else is reduced to
                // its bare file name.
                if (!FileTypes.IsInType(strJobFile, "sic,xml,tmp"))
                {
                    strJobFile = Path.GetFileName(strJobFile);
                }

                var myJob = new ServiceJob(strJobFile, i);
                SiModule.myJobsCollection.Add(myJob);
                // Each job adds a one-second pause to OnStart, so ten jobs take about ten seconds.
                System.Threading.Thread.Sleep(1000);
            }
        }
        protected override void OnCustomCommand(int command)
        {
        }

        protected override void OnStop()
        {
            int maxGrace = 0;

            // Ask each job to stop cleanly and note the longest
            // grace period among them.
            foreach (ServiceJob WorkingJob in SiModule.myJobsCollection)
            {
                try
                {
                    WorkingJob.RequestStop();
                    // A job whose RequestStop throws never reaches this check, so its grace period
                    // does not count; maxGrace stays 0 if no job reports a positive one.
                    if (WorkingJob.StopGraceSeconds > maxGrace)
                        maxGrace = WorkingJob.StopGraceSeconds;
                }
                catch (Exception ex)
                {
                    SiModule.AddToAppLog("Error requesting job stop: " + ex.Message, string.Empty, EventLogEntryType.Error);
                }
            }

            // Extend the SCM's window so the jobs have room to
            // finish within the grace period. Without this, the
            // service manager could decide the stop has timed out
            // and kill us while we're still cleaning up.
            try
            {
                // The extra time is the longest grace plus 15 seconds, in milliseconds; a longest
                // grace of 30 s asks for 45000 ms.
                RequestAdditionalTime((maxGrace + 15) * 1000);
            }
            catch (Exception)
            {
                // RequestAdditionalTime can throw if the service
                // isn't in a state that allows it; not fatal.
            }

            // Poll until each job's process has exited or the grace
            // window runs out, whichever comes first.
            for (int w = 0; w < maxGrace; w++)
            {
                // With maxGrace of 0 this loop never runs, and any job still running goes straight
                // to the termination pass below.
                if (!AnyJobStillRunning())
                    break;
                System.Threading.Thread.Sleep(1000);
            }

            // Anything still running after the grace window
            // gets a hard kill so the service can actually stop.
            foreach (ServiceJob WorkingJob in SiModule.myJobsCollection)
            {
                try
                {
                    WorkingJob.TerminateIfRunning();
                }
                catch (Exception ex)
                {
                    SiModule.AddToAppLog("Error ending job process: " + ex.Message, string.Empty, EventLogEntryType.Error);
                }
            }
        }

        private static bool AnyJobStillRunning()
        {
            foreach (ServiceJob WorkingJob in SiModule.myJobsCollection)
            {
                try
                {
                    // A job that throws here is skipped and the remaining jobs are still checked.
                    if (WorkingJob.ProcessStillRunning)
                        return true;
                }
                catch (Exception)
                {
                    // Treat an unqueryable process as not running
                }
            }
            // An empty job collection counts as nothing running.
            return false;
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
            // The full stop sequence, including the grace wait and termination, runs before this
            // extra wait.
            OnStop();

            // we need to provide servicebase with enough time
            // to shut down
            long HowManyLoops = 0L;
            int SleepMS = 5000;

            // Loop until the jobs are finished
            foreach (ServiceJob WorkingJob in SiModule.myJobsCollection)
            {
                // Loop for 30 iterations maximum
                while (WorkingJob.ProcessStillRunning == true & HowManyLoops < 30)
                {
                    // HowManyLoops is not reset per job, so all jobs share one cap of 30 sleeps of
                    // 5 s, 150 s in all.
                    System.Threading.Thread.Sleep(SleepMS);
                    HowManyLoops += 1;
                }

                // Ask servicebase to patiently wait on our behalf
                RequestAdditionalTime(SleepMS);

            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if ((disposing))
                {
                    if ((components != null))
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [MTAThread()]
        public static void Main()
        {
            ServiceBase.Run(new SiService());
        }

        // Required by the Component Designer
        private IContainer components;

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.  
        // Do not modify it using the code editor.
        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new Container();
            // 
            // SiService
            // 
            ServiceName = GetOEM() + " Service";
        }

        private string GetOEM()
        {
            string oemName = "JalnoNix";

            // Without OEMIndexName the service is named "JalnoNix Service".
            if (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\Registration", "OEMIndexName", null) is not null)
            {
                oemName = My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\Registration", "OEMIndexName", null).ToString();
            }

            return oemName;
        }
    }
}

/*
 * Runs the service's job handling inside the test process and checks what it launches. Each test
 * writes job files and service settings through a fresh ServiceSetup, loads the job, and compares
 * the argument lists from setup.Runs with what the job should start. Private timers, fields and
 * handlers are reached by reflection, so a check can be driven by hand instead of waiting for real
 * time. The web-queue test also polls a local job host, the missing-file test a local SMTP
 * listener, and the last test starts the built service as its own process under mono-service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Simple.FileFunctions;
using Xunit;

namespace FrontEnd.Tests.JalnoNixServiceTests
{
    /// <summary>
    /// 002's jobs as the service runs them: the job settings 010 writes, the JalnoNix stand-in
    /// recording each launch.
    /// </summary>
    public class JalnoNixServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so every test gets
        /// its own setup and no jobs or settings are shared between tests.
        /// </summary>
        private readonly ServiceSetup setup = new ServiceSetup();

        public void Dispose() => setup.Dispose();

        [Fact]
        public void ScheduledFileJob_LaunchesJalnoNixWithItsArgumentsAndLogsWhere010Reads()
        {
            string job = setup.JobFile("daily1");
            // The start is two seconds ahead, so the launch comes soon after loading; the extra
            // "/x:1" and the Info level reappear in the expected arguments.
            setup.AddJob(job, "Daily", DateTime.Now.AddSeconds(2), "/x:1", "Info");

            setup.Load("daily1");

            var run = Assert.Single(setup.Runs(1));
            // Expected order: /h, the job file after /c:, the log level as its number after /d:,
            // and then the job's own extra arguments.
            Assert.Equal(new[] { "/h", "/c:" + job, "/d:" + (int)DiagLevel.Info, "/x:1" }, run);
            // The log is the day's Process_yyyy-MM-dd.txt in the folder that JobLogFolder.Resolve
            // gives for the job.
            string log = Path.Combine(JobLogFolder.Resolve(job), "Process_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Assert.Contains("Starting daily1", File.ReadAllText(log));
        }

        [Fact]
        public void IntervalJob_LastCheckedInTheDayBefore_IsRunAgain()
        {
            string job = setup.JobFile("interval");
            setup.AddJob(job, "Daily", DateTime.Now.AddHours(2));
            string key = @"HKEY_LOCAL_MACHINE\" + ServiceSetup.ServiceKey + @"\interval";
            Registry.SetValue(key, "FrequencyDaily", "True");                 // every 2 hours
            Registry.SetValue(key, "FrequencyUnits", "Hours");
            Registry.SetValue(key, "FrequencyValue", "2");
            var loaded = setup.Load("interval");
            // The job's timers are stopped so that only the direct call of JobTimer_Elapsed below
            // can launch the job.
            ServiceSetup.StopTimers(loaded);
            // The private _boolJobFirstRun field is set to false by reflection before the handler
            // runs.
            loaded.GetType().GetField("_boolJobFirstRun", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(loaded, false);
            // The last check was 23 hours ago and the interval is 2 hours, so the job is overdue
            // and exactly one launch is expected.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\JalnoNix\interval", "LastCheck", DateTime.Now.AddHours(-23).ToString());

            ServiceSetup.Call(loaded.GetType(), loaded, "JobTimer_Elapsed", null, null);

            Assert.Single(setup.Runs(1));
        }

        [Fact]
        public void FolderJob_RunsEachUnattendedJobWithFilesInIt()
        {
            string folder = Path.Combine(setup.Folder, "jobs");
            Directory.CreateDirectory(folder);
            string ready = setup.JobFile("ready", folder);
            // Of the three job files only "ready" should launch; "asks" is built with preIndex and
            // "idle" has no input.
            setup.JobFile("asks", folder, preIndex: true);
            setup.JobFile("idle", folder, hasInput: false);
            setup.AddJob(folder, "Daily", DateTime.Now.AddSeconds(2), logLevel: "None");

            setup.Load("jobs");

            // Even when up to two launches are collected, exactly one is expected; its arguments
            // have no /d: because the folder job's log level is None.
            var runs = setup.Runs(2, 10);
            Assert.Equal(new[] { "/h", "/c:" + ready }, Assert.Single(runs));
        }

        [Fact]
        public void WebQueueJob_IsTakenFrom012AndLaunched()
        {
            string job = setup.JobFile("queued");
            using (var host = new FrontEnd.Tests.IxviZoTests.WebJobHost())
            {
                new Simple.WebJob.WebJob { Url = host.Url }.AddJob(Guid.NewGuid(), job);
                // The service key is pointed at the local host's URL, with a polling interval of
                // 5.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ServiceSetup.ServiceKey, "WebService", host.Url);
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ServiceSetup.ServiceKey, "PollingInterval", 5, RegistryValueKind.DWord);

                // The worker is only constructed, so the launch below has to come from the
                // worker's own timers; that queued launch carries only /c: and the job file.
                var worker = new global::JalnoNixService.ServiceWebJob();
                try
                {
                    Assert.Equal(new[] { "/c:" + job }, Assert.Single(setup.Runs(1)));
                }
                finally
                {
                    // The worker's timers are stopped before the host is disposed, so no further
                    // polling runs after the test.
                    ServiceSetup.StopTimers(worker);
                }
            }
        }

        [Fact]
        public void MissingJobFile_IsLoggedAndMailed()
        {
            using (var smtp = new SmtpListener())
            {
                string key = @"HKEY_LOCAL_MACHINE\" + ServiceSetup.ServiceKey + @"\Email";
                Registry.SetValue(key, "Enabled", "True");
                Registry.SetValue(key, "Server", "127.0.0.1");
                Registry.SetValue(key, "Port", smtp.Port.ToString());
                Registry.SetValue(key, "From", "service@example.test");
                Registry.SetValue(key, "To", "admin@example.test");
                Registry.SetValue(key, "Subject", "JalnoNix Service");
                Registry.SetValue(key, "UseSSL", "False");
                string job = setup.JobFile("vanished");
                setup.AddJob(job, "Daily", DateTime.Now.AddHours(1));
                // the batch the main program last ran for the job
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\VB and VBA Program Settings\JalnoNix\vanished", "LastBatch", "B0042");
                setup.Load("vanished");
                // The job file is deleted after loading, so the job is still known to the service
                // while its file is gone.
                File.Delete(job);

                // the service's 15-second job watch
                ServiceSetup.Module("JobCheck", "JalnoNixService");

                // Quoted-printable soft line breaks ("=" before CRLF) are removed first, so
                // phrases that were wrapped across lines in the mail can still be found.
                string mail = smtp.WaitForMessage()?.Replace("=\r\n", "");
                Assert.NotNull(mail);
                Assert.Contains("Job File Is Missing (JobCheck)", mail);
                Assert.Contains("B0042", mail);
                string log = Path.Combine(JobLogFolder.Resolve(job), "Process_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                Assert.Contains("ERROR - Service: Job File Is Missing (JobCheck)", File.ReadAllText(log));
                // The per-user settings key written above is removed again.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\VB and VBA Program Settings\JalnoNix\vanished", false);
            }
        }

        [Fact]
        public void NoJobsAndNoWebService_TheServiceStopsItself()
        {
            ServiceSetup.EndService();
            // the service reads the registry from Mono's files: the empty Jobs key is written out first
            using (var jobs = Registry.LocalMachine.OpenSubKey(ServiceSetup.ServiceKey + @"\Jobs", true)) jobs.Flush();
            string program = ServiceSetup.Service.Location;
            string lockFile = ServiceSetup.LockFile;
            // The service is started directly through mono and mono-service.exe with its own lock
            // file, rather than through ServiceController.
            var service = Process.Start(new ProcessStartInfo("mono",
                "/usr/lib/mono/4.5/mono-service.exe -l:\"" + lockFile + "\" \"" + program + "\"") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            try
            {
                // An exit code of 143 is 128 plus 15, the signal number of SIGTERM.
                Assert.True(service.WaitForExit(30000), "the service kept running with nothing to do");
                // ended by the stop it asked for (SIGTERM), not by a failed start
                Assert.True(143 == service.ExitCode, service.StandardOutput.ReadToEnd() + service.StandardError.ReadToEnd());
            }
            finally
            {
                // If the wait fails, the process is killed so that it does not outlive the test.
                if (!service.HasExited) service.Kill();
            }
        }
    }
}

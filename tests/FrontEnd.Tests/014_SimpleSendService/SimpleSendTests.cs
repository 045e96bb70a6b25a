// Tests of 014_SimpleSendService: the service's jobs (project list, schedule, file sets, each
// transfer kind, move/remove, project and debug log, transfer errors) and CProjectTimer's rules.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BarcodeConfigurator;
using SimpleSend.BLL;
using SimpleSendService;
using Xunit;

namespace FrontEnd.Tests.SimpleSendTests
{
    /// <summary>
    /// Each test works in its own temp folder, and Dispose deletes it.
    /// </summary>
    public class SimpleSendTests : IDisposable
    {
        private readonly string m_sDir = Path.Combine(Path.GetTempPath(), "simplesend-" + Guid.NewGuid().ToString("N"));

        public SimpleSendTests()
        {
            Directory.CreateDirectory(m_sDir);
            // RegSettings.Instance is shared, so every test points the debug log into its own
            // folder. Several tests read this log for run messages.
            RegSettings.Instance.SendDebugLog = P("debug.log");
        }

        public void Dispose() { Directory.Delete(m_sDir, true); }

        /// <summary>
        /// Joins parts under the test folder. For example, P("in", "a.pdf") gives
        /// &lt;dir&gt;/in/a.pdf.
        /// </summary>
        private string P(params string[] parts) { return Path.Combine(new[] { m_sDir }.Concat(parts).ToArray()); }

        private string Put(string sPath, string sText = "data")
        {
            // Creates the parent folders so a file can be put anywhere below the test folder.
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
            return sPath;
        }

        /// <summary>
        /// Builds one file set, "scans", that takes *.pdf from sFolder, with moved files going to
        /// "sent" and the project log at project.log. Tests add transfers to it.
        /// </summary>
        private CProject NewProject(string sFolder, bool bMove = false, bool bRemove = false)
        {
            // Starts now and repeats every interval, which the service test relies on to find the
            // project due on its tick.
            CProject project = new CProject { StartTime = DateTime.Now, MoreThanDaily = true, Interval = 1 };
            project.Options.LogFile = P("project.log");
            project.FileSets.Add(new CFileSet { Name = "scans", Folder = sFolder, Mask = "*.pdf",
                Options = new CFileSetOptions { MoveFiles = bMove, RemoveFiles = bRemove, MovePath = P("sent") } });
            return project;
        }

        /// <summary>
        /// The item names its file set, so "scans" must match the name NewProject gives.
        /// </summary>
        private static CTransferItem Item(string sDestination) { return new CTransferItem { FileSetName = "scans", Destination = sDestination }; }

        private string Save(CProject project, string sName = "project.xml")
        {
            project.Save(P(sName));
            return P(sName);
        }

        /// <summary>
        /// Polls every 50 ms for at most 60 seconds, then fails if the runner is still busy.
        /// </summary>
        private static void Wait(CProjectRunner runner)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (runner.IsRunning && watch.Elapsed.TotalSeconds < 60) Thread.Sleep(50);
            Assert.False(runner.IsRunning);
        }

        /// <summary>
        /// beforeRun runs after the runner is built from the saved file but before the run is
        /// spawned, so a test can change the input folder in between.
        /// </summary>
        private string Run(CProject project, Action beforeRun = null)
        {
            CProjectRunner runner = new CProjectRunner(Save(project));
            beforeRun?.Invoke();
            runner.SpawnProject();
            Wait(runner);
            // Always reads project.log. Tests that give a project another LogFile read their own
            // log instead.
            return File.ReadAllText(P("project.log"));
        }

        /// <summary>
        /// Exposes the protected OnStart and OnStop. Reflection reaches the private timer handler
        /// and timer list, so those names must match the service class's members.
        /// </summary>
        private class Service : global::SimpleSendService.SimpleSendService
        {
            public void Start() { OnStart(new string[0]); }
            public void Stop() { OnStop(); }
            /// <summary>
            /// The handler is called with a null sender and null event args.
            /// </summary>
            public void Tick() { typeof(global::SimpleSendService.SimpleSendService).GetMethod("EventTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { null, null }); }
            public IList Timers { get { return (IList)typeof(global::SimpleSendService.SimpleSendService).GetField("lstProjTimers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); } }
        }

        [Fact]
        public void Service_LoadsTheProjectListAndRunsTheDueProject()
        {
            Put(P("in", "a.pdf"));
            CProject due = NewProject(P("in"));
            due.FileSyncs.Add(new CFileSync { Name = "copy", TransferItems = { Item(P("copy")) } });
            CProject notDue = NewProject(P("in"));
            notDue.Frequency = "Never";
            notDue.FileSyncs.Add(new CFileSync { Name = "other", TransferItems = { Item(P("other")) } });
            // The service reads its project list as file paths separated by semicolons.
            RegSettings.Instance.SendServiceProject = Save(due, "due.xml") + ";" + Save(notDue, "notdue.xml");

            Service service = new Service();
            service.Start();
            try
            {
                // One timer per listed project, whether it is due or not.
                Assert.Equal(2, service.Timers.Count);
                service.Tick();
                // Only the due project gets a runner. The "Never" project's timer starts nothing.
                Assert.Single(service.ProjectRunners);
                Assert.Equal(P("due.xml"), service.ProjectRunners[0].FileName);
                Wait(service.ProjectRunners[0]);
            }
            finally { service.Stop(); }
            // The due project's copy arrived, and the other project's destination was never
            // created.
            Assert.True(File.Exists(P("copy", "a.pdf")));
            Assert.False(Directory.Exists(P("other")));
        }

        [Fact]
        public void Service_TwoProjectsDueAtOnceEachWriteTheirOwnLog()
        {
            Put(P("in", "a.pdf"));
            // Both runs wait on the stop file. Deleting it after a second lets them finish, so the
            // two runs were in flight at the same time.
            Put(P("in", RegSettings.Instance.StopFileName));   // both runs wait on it, so they overlap
            string[] names = { "a", "b" };
            RegSettings.Instance.SendServiceProject = string.Join(";", names.Select(n =>
            {
                CProject project = NewProject(P("in"));
                project.Options.LogFile = P(n + ".log");
                project.FileSyncs.Add(new CFileSync { Name = "copy " + n, TransferItems = { Item(P("copy-" + n)) } });
                return Save(project, n + ".xml");
            }));

            Service service = new Service();
            service.Start();
            try
            {
                service.Tick();
                Assert.Equal(2, service.ProjectRunners.Count);
                Thread.Sleep(1000);
                File.Delete(P("in", RegSettings.Instance.StopFileName));
                foreach (CProjectRunner runner in service.ProjectRunners) Wait(runner);
            }
            finally { service.Stop(); }
            string sDebug = File.ReadAllText(P("debug.log"));
            foreach (string n in names)
            {
                string sLog = File.ReadAllText(P(n + ".log")), sOther = P((n == "a" ? "b" : "a") + ".xml");
                // Splitting on the project's own path and skipping the first piece counts its
                // mentions: exactly one in its own log.
                Assert.Single(sLog.Split(new[] { P(n + ".xml") }, StringSplitOptions.None).Skip(1));
                // Neither log mentions the other project, so their log writes did not mix.
                Assert.DoesNotContain(sOther, sLog);
                Assert.Contains("Started running project " + P(n + ".xml"), sDebug);
            }
        }

        [Fact]
        public void Ftp_UploadsTheRefreshedFileSetAndMovesTheSentFiles()
        {
            using (FtpServer ftp = new FtpServer(P("ftproot")))
            {
                Put(P("in", "old.pdf"));
                CProject project = NewProject(P("in"), bMove: true);
                project.FTPTransfers.Add(new CFtpTransfer { Name = "up", Port = ftp.Port, TransferItems = { Item("/incoming") } });
                // new.pdf appears after the runner is built but before the run. Its upload shows
                // the file set is read when the run starts.
                string sLog = Run(project, () => Put(P("in", "new.pdf"), "fresh"));

                Assert.Equal("fresh", File.ReadAllText(P("ftproot", "incoming", "new.pdf")));
                // old.pdf was uploaded as well, and both files were then moved to "sent", leaving
                // the input folder empty.
                Assert.True(File.Exists(P("ftproot", "incoming", "old.pdf")));
                Assert.True(File.Exists(P("sent", "new.pdf")) && File.Exists(P("sent", "old.pdf")));
                Assert.Empty(Directory.GetFiles(P("in")));
                Assert.Contains("Transfer of " + P("in", "new.pdf") + " succeeded.", sLog);
                Assert.Contains("Moved " + P("in", "old.pdf"), sLog);
                Assert.Contains("Finished processing project.", File.ReadAllText(P("debug.log")));
            }
        }

        [Fact]
        public void Mail_OneMessageWithAllFilesAndAutomailerOneEachThenRemoved()
        {
            using (SmtpSink smtp = new SmtpSink())
            {
                Put(P("in", "1.pdf")); Put(P("in", "2.pdf"));
                CProject project = NewProject(P("in"), bRemove: true);
                // Semicolon-separated recipients go into one message. The automailer instead sends
                // one message per file.
                project.EMailTransfers.Add(new CEMailTransfer { Name = "all", SmtpPort = smtp.Port, From = "send@localhost", Subject = "Scans", TransferItems = { Item("a@localhost;b@localhost") } });
                project.Automailers.Add(new CAutomailer { Name = "each", SmtpPort = smtp.Port, From = "send@localhost", TransferItems = { Item("c@localhost") } });
                string sLog = Run(project);

                // One e-mail transfer message plus one automailer message per file: 1 + 2 = 3.
                Assert.Equal(3, smtp.Messages.Count);
                // The sink records messages in arrival order, and the first one is expected to be
                // the e-mail transfer's.
                Assert.Contains("<a@localhost> <b@localhost>", smtp.Messages[0]);
                Assert.Contains("filename=1.pdf", smtp.Messages[0]);
                Assert.Contains("filename=2.pdf", smtp.Messages[0]);
                // Splitting on "filename=" into exactly two pieces means each automailer message
                // has one attachment.
                Assert.True(smtp.Messages.Skip(1).All(m => m.Contains("<c@localhost>") && m.Split(new[] { "filename=" }, StringSplitOptions.None).Length == 2));
                Assert.Contains("Email sent to a@localhost,b@localhost.", sLog);
                Assert.Contains("Deleted " + P("in", "1.pdf"), sLog);
                Assert.Empty(Directory.GetFiles(P("in")));
            }
        }

        [Fact]
        public void FileSync_CopiesSkipsUpToDateRemovesAndDownloads()
        {
            // The mirror holds stale.pdf, which the source lacks, and a copy of b.pdf. The share
            // holds theirs.pdf, which exists only on that side.
            Put(P("in", "a.pdf")); Put(P("in", "b.pdf"));
            Put(P("mirror", "stale.pdf"));
            File.Copy(P("in", "b.pdf"), P("mirror", "b.pdf"));
            Put(P("share", "theirs.pdf"));
            CProject project = NewProject(P("in"));
            project.FileSyncs.Add(new CFileSync { Name = "mirror", RemoveRemoteFiles = true, TransferItems = { Item(P("mirror")) } });
            project.FileSyncs.Add(new CFileSync { Name = "share", DownloadNewFiles = true, TransferItems = { Item(P("share")) } });
            string sLog = Run(project);

            // a.pdf was copied, b.pdf was kept as up to date and stale.pdf was removed.
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, Directory.GetFiles(P("mirror")).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains(P("in", "b.pdf") + " not uploaded (up to date).", sLog);
            Assert.Contains(P("mirror", "stale.pdf") + " removed from the destination.", sLog);
            // DownloadNewFiles brings theirs.pdf into the file set's folder.
            Assert.True(File.Exists(P("in", "theirs.pdf")));
            Assert.Contains(P("share", "theirs.pdf") + " downloaded.", sLog);
        }

        [Fact]
        public void TransferError_IsLoggedReportedAndTheFileIsNotMoved()
        {
            Put(P("in", "a.pdf")); Put(P("in", "b.pdf"));
            CProject project = NewProject(P("in"), bMove: true);
            // Binding a listener and stopping it yields a loopback port with nothing listening, so
            // every FTP connection fails.
            System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            int iPort = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            project.FTPTransfers.Add(new CFtpTransfer { Name = "down", Port = iPort, TransferItems = { Item("/x") } });
            string sLog = Run(project);

            Assert.Contains("Error while transferring " + P("in", "a.pdf") + ".", sLog);
            Assert.Contains("Error while transferring " + P("in", "b.pdf") + ".", sLog);
            // With MoveFiles set, a file whose transfer failed stays in place.
            Assert.Contains(P("in", "a.pdf") + " was not moved due to a previous error.", sLog);
            Assert.True(File.Exists(P("in", "a.pdf")));
            Assert.Contains("ended with transfer errors: Error while transferring " + P("in", "a.pdf"), File.ReadAllText(P("debug.log")));
        }

        [Fact]
        public void PreparationError_StopsTheRunBeforeAnyFileIsRemoved()
        {
            Put(P("in", "a.pdf"));
            // The index line contains a NUL character, and the test expects this to fail
            // preparation and stop the run before a.pdf is removed.
            Put(P("index.txt"), "a\0.pdf\n");
            CProject project = NewProject(P("in"), bRemove: true);
            // The second file set takes its file names from the index and resolves them under the
            // jobs prefix.
            project.FileSets.Add(new CFileSet { Name = "listed", IndexFile = P("index.txt"), Options = new CFileSetOptions { LoadFilesFromIndex = true, Prefix = P("jobs") } });
            CProjectRunner runner = new CProjectRunner(Save(project));
            runner.SpawnProject();
            Wait(runner);

            Assert.True(File.Exists(P("in", "a.pdf")));
            Assert.Contains("Project preparation failed; run stopped.", File.ReadAllText(P("debug.log")));
        }

        [Fact]
        public void StopFile_InThePrefixFolderIsWrittenOnceAndRemoved()
        {
            // The index lists the two files by name, and these resolve against the jobs prefix.
            Put(P("jobs", "a.pdf")); Put(P("jobs", "b.pdf"));
            Put(P("index.txt"), "a.pdf\nb.pdf\n");
            CProject project = NewProject(P("unused"));
            project.FileSets[0].IndexFile = P("index.txt");
            project.FileSets[0].Options = new CFileSetOptions { LoadFilesFromIndex = true, Prefix = P("jobs"), UseStopFiles = true };
            project.FileSyncs.Add(new CFileSync { Name = "copy", TransferItems = { Item(P("copy")) } });
            Stopwatch watch = Stopwatch.StartNew();
            Run(project);

            // Finishing within 30 seconds shows the run did not wait on a stop file. The jobs
            // folder still holding only its two files shows that the stop file written there was
            // removed.
            Assert.True(watch.Elapsed.TotalSeconds < 30);
            Assert.Equal(2, Directory.GetFiles(P("copy")).Length);
            Assert.Equal(2, Directory.GetFiles(P("jobs")).Length);
        }

        [Fact]
        public void Project_OpensTheShippedSampleAndFallsBackToItsBackup()
        {
            // Walks up from the test output folder to the first folder containing
            // 014_SimpleSendService/sample/project.xml.
            string sDir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(sDir, "014_SimpleSendService", "sample", "project.xml"))) sDir = Path.GetDirectoryName(sDir);
            // The flag starts true, so the next assert shows that Open sets it to false for a
            // readable file.
            bool bIsBackup = true;
            CProject sample = CProject.Open(Path.Combine(sDir, "014_SimpleSendService", "sample", "project.xml"), ref bIsBackup);
            Assert.False(bIsBackup);
            Assert.Equal(new[] { "scans", "reports" }, sample.FileSets.Select(f => f.Name));
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { sample.FTPTransfers.Count, sample.EMailTransfers.Count, sample.Automailers.Count, sample.FileSyncs.Count });
            Assert.Equal("127.0.0.1", sample.FTPTransfers[0].Host);

            // The backup is the project's path plus ".bak", next to the broken file.
            File.Copy(Save(NewProject(P("in"))), P("broken.xml.bak"));
            // Truncated XML cannot be read, so Open falls back to the backup and sets the flag.
            File.WriteAllText(P("broken.xml"), "<CProject");
            CProject restored = CProject.Open(P("broken.xml"), ref bIsBackup);
            Assert.True(bIsBackup);
            Assert.Equal("scans", restored.FileSets[0].Name);
        }

        /// <summary>
        /// Builds a timer from a saved project, then overwrites its schedule fields directly.
        /// </summary>
        private CProjectTimer Timer(DateTime start, string sFrequency, bool bMulti = false, string sHoursMins = "Mins", long lInterval = 0)
        {
            CProjectTimer timer = new CProjectTimer(Save(NewProject(P("in")), "timer.xml"));
            timer.StartTime = start; timer.Frequency = sFrequency; timer.MoreThanDaily = bMulti; timer.HoursMins = sHoursMins; timer.Interval = lInterval;
            return timer;
        }

        [Fact]
        public void Timer_RunDays()
        {
            // Daily matches any day. Mon-Fri accepts Fri 2 Feb but not Sat 3 Feb. Weekly needs the
            // start's weekday, so Wed 7 Feb matches and Thu 8 Feb does not. Monthly needs day 31,
            // so 30 April does not match. Lower-case "daily" matches no rule.
            DateTime start = new DateTime(2024, 1, 31, 8, 0, 0);        // a Wednesday
            Assert.True(Timer(start, "Daily").isRunDay(new DateTime(2024, 2, 3)));
            Assert.True(Timer(start, "Mon-Fri").isRunDay(new DateTime(2024, 2, 2)));
            Assert.False(Timer(start, "Mon-Fri").isRunDay(new DateTime(2024, 2, 3)));
            Assert.True(Timer(start, "Weekly").isRunDay(new DateTime(2024, 2, 7)));
            Assert.False(Timer(start, "Weekly").isRunDay(new DateTime(2024, 2, 8)));
            Assert.True(Timer(start, "Monthly").isRunDay(new DateTime(2024, 3, 31)));
            Assert.False(Timer(start, "Monthly").isRunDay(new DateTime(2024, 4, 30)));
            Assert.False(Timer(start, "daily").isRunDay(new DateTime(2024, 2, 3)));
        }

        [Fact]
        public void Timer_RunTimes()
        {
            // With a start of 08:00:40, Daily matches 08:00:05 on another day but not 08:15. Every
            // 15 minutes matches 08:15:40 and not 08:20:40. Every 2 hours matches 10:00:40 and not
            // 09:00:40. An interval of 0 with MoreThanDaily throws DivideByZeroException.
            DateTime start = new DateTime(2024, 1, 31, 8, 0, 40);
            Assert.True(Timer(start, "Daily").isRunTime(new DateTime(2024, 5, 1, 8, 0, 5)));
            Assert.False(Timer(start, "Daily").isRunTime(new DateTime(2024, 5, 1, 8, 15, 0)));
            Assert.True(Timer(start, "Daily", true, "Mins", 15).isRunTime(new DateTime(2024, 1, 31, 8, 15, 40)));
            Assert.False(Timer(start, "Daily", true, "Mins", 15).isRunTime(new DateTime(2024, 1, 31, 8, 20, 40)));
            Assert.True(Timer(start, "Daily", true, "Hours", 2).isRunTime(new DateTime(2024, 1, 31, 10, 0, 40)));
            Assert.False(Timer(start, "Daily", true, "Hours", 2).isRunTime(new DateTime(2024, 1, 31, 9, 0, 40)));
            Assert.Throws<DivideByZeroException>(() => Timer(start, "Daily", true, "Mins", 0).isRunTime(new DateTime(2024, 1, 31, 9, 1, 0)));
        }
    }
}

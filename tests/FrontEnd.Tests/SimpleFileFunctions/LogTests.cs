/*
 * Tests the shared Diag logger together with LogTail, Log and the DiagLevel names. A tail opened
 * on a job log folder before anything is written picks up today's file, reports each line once,
 * and skips lines that were there before it started. Level filtering is checked, including Off.
 * All tests run in the "Diag" collection defined here with parallel runs off, and Dispose detaches
 * Diag, sets it back to level Error and enabled, and deletes the temp root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Simple.FileFunctions;
using Xunit;

namespace FrontEnd.Tests.SimpleFileFunctions
{
    /// <summary>Diag is process-wide: the tests that use it run one at a time and put it back.</summary>
    [CollectionDefinition("Diag", DisableParallelization = true)]
    public class DiagCollection { }

    [Collection("Diag")]
    public class LogTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ff-log-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Diag.Detach();
            Diag.Level = DiagLevel.Error;
            Diag.Enabled = true;
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        [Fact]
        public void Service_writer_and_config_tail_meet_on_todays_file()
        {
            // 010 starts following the job's log folder before 002 has written anything
            string job = Path.Combine(root, "Invoices.sic");
            // The folder is derived from the job path, and the tail is opened on it before any log
            // file exists.
            string folder = JobLogFolder.Resolve(job);
            var lines = new List<string>();
            using (var tail = new LogTail(folder, JobLogFolder.TodaysPattern(), lines.Add, null, 0))
            {
                // 002's ServiceLog.Follow at level Info
                Diag.Level = DiagLevel.Info;
                // Today's Process_yyyy-MM-dd.txt name is the file that TodaysPattern selects.
                Diag.Attach(Path.Combine(folder, "Process_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
                Diag.Info("Service: started");
                Diag.Verbose("Service: too detailed");
                Diag.Write("ERROR - Service: failed", DiagLevel.Headline);
                tail.Poll();
                // At level Info the Verbose line is dropped while the Headline write is kept,
                // giving 2 lines.
                Assert.Equal(2, lines.Count);
                Assert.EndsWith("Service: started", lines[0]);
                Assert.EndsWith("ERROR - Service: failed", lines[1]);

                // a line reported once is not reported again; a new one is
                tail.Poll();
                // A second poll with no new writes reports nothing more.
                Assert.Equal(2, lines.Count);
                Diag.Info("Service: second");
                tail.Poll();
                Assert.Equal(3, lines.Count);
            }
        }

        [Fact]
        public void Off_writes_nothing_and_a_tail_skips_what_was_there()
        {
            string file = Path.Combine(root, "Process_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            Diag.Level = DiagLevel.Verbose;
            Diag.Attach(file);
            Diag.Info("before the tail");
            var lines = new List<string>();
            // The tail opens after "before the tail" was written and does not report that line. At
            // level Off the Error call writes nothing.
            using (var tail = new LogTail(root, JobLogFolder.TodaysPattern(), lines.Add, null, 0))
            {
                Diag.Level = DiagLevel.Off;
                Diag.Error("while off");
                tail.Poll();
                Assert.Empty(lines);
            }
            // The file holds only the line written before the level was set to Off.
            Assert.Single(File.ReadAllLines(file));
        }

        [Fact]
        public void ProcLog_writes_its_own_file_with_the_module()
        {
            // 004's FileBase.ProcLog
            Diag.Level = DiagLevel.Verbose;
            var log = new Log { LogFile = Path.Combine(root, "job_OCRPAGE.log") };
            // root is created before Append because the log file lives directly in it.
            Directory.CreateDirectory(root);
            log.Append("Setting Language to English", "OCR", DiagLevel.Verbose);
            Assert.Contains("[OCR] Setting Language to English", File.ReadAllText(log.LogFile));
        }

        [Theory]
        // 010 stores the level by name, 002 parses it back (ServiceLog.LevelFor) and passes /d:N on
        [InlineData("None", 0)]
        [InlineData("Off", 0)]
        [InlineData("error", 1)]
        [InlineData("Verbose", 4)]
        public void Level_names_parse_as_the_service_reads_them(string stored, int expected)
        {
            // TryParse ignores case, and IsDefined rules out names or numbers that parse to
            // undefined values. "None" and "Off" both map to 0.
            Assert.True(Enum.TryParse(stored, true, out DiagLevel parsed) && Enum.IsDefined(typeof(DiagLevel), parsed));
            Assert.Equal(expected, (int)parsed);
        }

        [Fact]
        public void Every_offered_level_survives_the_store_and_read_back()
        {
            // A cast to an undefined value is not defined, which is why the parse above also
            // checks IsDefined.
            Assert.False(Enum.IsDefined(typeof(DiagLevel), (DiagLevel)42));
            foreach (var choice in LogLevelChoice.All)
            {
                Assert.True(Enum.TryParse(choice.Level.ToString(), true, out DiagLevel parsed));
                // For must return the same instance that All offers for that level.
                Assert.Same(choice, LogLevelChoice.For(parsed));
            }
        }
    }
}

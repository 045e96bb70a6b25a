/*
 * Checks UnattendedJob.CanRun against small job files written into a per-test temp folder. xUnit
 * builds a fresh instance for each test, so the constructor creates the folder and Dispose removes
 * it with all its files.
 */
using System;
using System.IO;
using Simple.FileFunctions;
using Xunit;

namespace FrontEnd.Tests.SimpleFileFunctions
{
    /// <summary>The check 010 makes before it adds a job and 002 before it runs one.</summary>
    public class UnattendedJobTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ff-job-" + Guid.NewGuid().ToString("N"));

        public UnattendedJobTests() { Directory.CreateDirectory(folder); }

        public void Dispose() { Directory.Delete(folder, true); }

        private string Job(string name, string input, string preIndex)
        {
            string path = Path.Combine(folder, name);
            // Only the INPUT folder and the PRE-INDEX_BATCH flag are written, the two settings
            // these tests vary.
            File.WriteAllText(path, "<SIMPLE_CONFIG><JALNONIX_JOB><BATCH><INPUT>" + input + "</INPUT></BATCH>"
                + "<INDEX><PRE-INDEX_BATCH>" + preIndex + "</PRE-INDEX_BATCH></INDEX></JALNONIX_JOB></SIMPLE_CONFIG>");
            return path;
        }

        [Fact]
        public void A_job_with_an_input_folder_runs_unattended()
        {
            Assert.True(UnattendedJob.CanRun(Job("ok.sic", "%CONFIGFILEFOLDER%/in", "False")));
        }

        [Theory]
        [InlineData("prompt.sic", "/in", "True", "index")]
        [InlineData("noinput.sic", "", "False", "input")]
        [InlineData(null, null, null, "exist")]
        public void Refusals_give_their_reason(string name, string input, string preIndex, string said)
        {
            // A null name skips writing, so the path points at a file that does not exist.
            string path = name == null ? Path.Combine(folder, "missing.sic") : Job(name, input, preIndex);
            string reason = null;
            // The ref overload fills reason with text naming the failed check, which the next line
            // matches by keyword.
            Assert.False(UnattendedJob.CanRun(path, ref reason));
            Assert.Contains(said, reason);
        }
    }
}

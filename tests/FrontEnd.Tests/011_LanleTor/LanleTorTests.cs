// Tests of 011_LanleTor: one per job (hot folder, log file, file naming, file wrappers, registry,
// question box), then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LanleTor;
using Xunit;

namespace FrontEnd.Tests.LanleTorTests
{
    public class LanleTorTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each test instance gets its own
        /// temp folder, which the constructor creates and Dispose deletes with everything under it;
        /// xUnit builds a new instance per test, so files never carry over between tests.
        /// </summary>
        private readonly string m_sDir = Path.Combine(Path.GetTempPath(), "lanletor-" + Guid.NewGuid().ToString("N"));

        public LanleTorTests() { Directory.CreateDirectory(m_sDir); }

        public void Dispose() { Directory.Delete(m_sDir, true); }

        /// <summary>
        /// Writes a file under the test folder and returns its full path; the name may include a
        /// subfolder, as "sub/deep.pdf", whose folder is made first so the write does not fail.
        /// </summary>
        private string Put(string sName, string sText = "x")
        {
            string sPath = Path.Combine(m_sDir, sName);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
            return sPath;
        }

        /// <summary>
        /// Reduces the listed paths to bare names in the list's own order, so assertions compare
        /// order-sensitive arrays without depending on the temp folder's path.
        /// </summary>
        private static string[] Names(CIO.CFiles Files)
        {
            return Files.ToStringArray().Select(Path.GetFileName).ToArray();
        }

        // ---- hot folder ----

        [Fact]
        public void HotFolder_ReportsEachFileOnceAndThenOnlyNewOnes()
        {
            // The files are written out of name order and include a .txt, so the expected result
            // checks both the mask filter and the sort by name.
            Put("b.pdf"); Put("a.pdf"); Put("c.txt");
            CHotFolder Hot = new CHotFolder(m_sDir, "*.pdf") { FileSortType = E_FileSort.Name };

            // The first scan reports both pdfs, the second reports nothing because both are
            // already known, and after d.pdf appears only it comes back.
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, Names(Hot.GetNewFiles()));
            Assert.Empty(Names(Hot.GetNewFiles()));
            Put("d.pdf");
            Assert.Equal(new[] { "d.pdf" }, Names(Hot.GetNewFiles()));
        }

        [Fact]
        public void HotFolder_MultiMaskTakesEveryMaskAndKeepsTheFolderMask()
        {
            Put("1.pdf"); Put("2.tif"); Put("3.txt");
            CHotFolder Hot = new CHotFolder(m_sDir, new[] { "*.pdf", "*.tif" }) { FileSortType = E_FileSort.Name };

            // The multi-mask scan takes files matching either mask and skips 3.txt, while the
            // folder's single FileMask is expected to stay "*.*".
            Assert.Equal(new[] { "1.pdf", "2.tif" }, Names(Hot.GetNewFilesWithMultiMask()));
            Assert.Equal("*.*", Hot.FileMask);
            Put("4.tif");
            Assert.Equal(new[] { "4.tif" }, Names(Hot.GetNewFilesWithMultiMask()));
        }

        [Fact]
        public void HotFolder_EmptyListingForgetsFilesAndSubFoldersAreScanned()
        {
            string sFile = Put("a.pdf");
            CHotFolder Hot = new CHotFolder(m_sDir, "*.pdf");
            // After the only file is deleted the scan is empty, and the same name written again is
            // reported anew, so an empty listing clears the record of known files.
            Assert.Single(Names(Hot.GetNewFiles()));
            File.Delete(sFile);
            Assert.Empty(Names(Hot.GetNewFiles()));
            Put("a.pdf");
            Assert.Equal(new[] { "a.pdf" }, Names(Hot.GetNewFiles()));

            // With IncludeSubFolders on, only deep.pdf is new because a.pdf is still remembered
            // from the scan before.
            Put(Path.Combine("sub", "deep.pdf"));
            Hot.IncludeSubFolders = true;
            Assert.Equal(new[] { "deep.pdf" }, Names(Hot.GetNewFiles()));
            // A folder that does not exist yields an empty list rather than an exception.
            Assert.Empty(Names(new CHotFolder(Path.Combine(m_sDir, "missing")).GetNewFiles()));
        }

        // ---- log file ----

        [Fact]
        public void Log_TruncatesToItsLimitAndKeepsHeaderAndNewestLines()
        {
            CLogEx Log = new CLogEx();
            // The test reads the limit as kilobytes: 300 lines of about 50 characters, roughly 15
            // KB, must force at least one truncation and leave the file under 9 KB.
            Log.LogFileSizeLimit = 8;
            Log.LogFile = new CIO.CFile(Path.Combine(m_sDir, "app.log"));
            Log.AddHeader("Job: test");
            for (int i = 0; i < 300; i++)
                Log.Write("line " + i + " " + new string('.', 40));
            Log.Close();
            // a write after Close is dropped rather than asserting back into the closed log
            Log.Write("late");

            // Truncation must keep the header, insert a "Skipped..." marker, keep the newest line
            // and drop the oldest; Close writes "Shutdown." last and leaves no "_tmp" work file.
            string sLog = File.ReadAllText(Log.LogFile.FullPath);
            Assert.True(new FileInfo(Log.LogFile.FullPath).Length < 9 * 1024);
            Assert.True(Log.TruncatesCount >= 1);
            Assert.Contains("[HDR] Job: test", sLog);
            Assert.Contains("[HDR] Skipped...", sLog);
            Assert.Contains("[INF] line 299 ", sLog);
            Assert.DoesNotContain("line 0 ", sLog);
            Assert.EndsWith("[INF] Shutdown." + Environment.NewLine, sLog);
            Assert.False(File.Exists(Log.LogFile.FullPath + "_tmp"));
        }

        [Fact]
        public void Log_DetailLevelAppendAndWarningBlock()
        {
            string sPath = Path.Combine(m_sDir, "levels.log");
            // At Normal detail only plain writes are kept: the detailed and debug lines are
            // dropped, while the warning is logged under [WRN] with its text filled in.
            CLogEx Log = new CLogEx { Detalization = CLogEx.E_Detail.Normal };
            Log.LogFile = new CIO.CFile(sPath);
            Log.Write("normal");
            Log.WriteDetailed("detailed");
            Log.WriteDebug("debug");
            Log.WriteError(new CWarning("Cannot open '{0}'.", "a.pdf"));
            Log.Close();

            // Opening the same file with Append set adds "Logging appended." after the first run's
            // "Logging started." instead of overwriting the file.
            CLogEx Again = new CLogEx { Append = true };
            Again.LogFile = new CIO.CFile(sPath);
            Again.Close();

            string sLog = File.ReadAllText(sPath);
            Assert.Contains("[INF] normal", sLog);
            Assert.DoesNotContain("detailed", sLog);
            Assert.DoesNotContain("debug", sLog);
            Assert.Contains("[WRN] MESSAGE: Cannot open 'a.pdf'.", sLog);
            Assert.Contains("[HDR] Logging appended.", sLog);
            Assert.Contains("[HDR] Logging started.", sLog);
        }

        // ---- warning texts and resources ----

        [Fact]
        public void Warning_TextIsFilledAndResourceIdsAreLookedUp()
        {
            // The "{0}" is filled from the arguments; a warning built from text rather than a
            // resource id has a caption ending in "[UNDEFINDED_ID]", spelled as the library spells
            // it.
            CWarning ByText = new CWarning("File '{0}' is locked.", "a.pdf");
            Assert.Equal("File 'a.pdf' is locked.", ByText.Message);
            Assert.EndsWith("[UNDEFINDED_ID]", ByText.Caption);

            // An unbalanced "(" is an invalid pattern, and the helper must raise CWarning with its
            // message already filled, no "{0}" left.
            Exception Listing = Assert.Throws<CWarning>(() => CString.MatchRegularExpression("abc", "("));
            Assert.StartsWith("Invalid regular expression syntax: ", Listing.Message);
            Assert.DoesNotContain("{0}", Listing.Message);

            // Ids are looked up in the library's own assembly and formatted with the arguments; an
            // unknown id comes back as the id itself.
            CResource Res = new CResource(typeof(CWarning).Assembly);
            Assert.Equal("Can not get files list of folder \"in\". Reason: gone", Res.GetString("ERR_CANNOT_GET_FILES_LIST", "in", "gone"));
            Assert.Equal("NO_SUCH_ID", Res.GetString("NO_SUCH_ID"));
        }

        // ---- file naming ----

        [Fact]
        public void FileNaming_FillsTemplateFromTheFileAndTheClock()
        {
            // Parse only knows the tags of elements added to it; the Value set on ORIG_NAME and
            // EXT is what their tags are replaced with.
            CFileNaming Naming = new CFileNaming();
            Naming.AddElement(CElementConst.ORIG_NAME);
            Naming.AddElement(CElementConst.EXT);
            Naming.AddElement(CElementConst.DATE);
            Naming.AddElement(CElementConst.RANDOM);
            CElementConst.ORIG_NAME.Value = "scan";
            CElementConst.EXT.Value = "pdf";

            Assert.Equal("scan.pdf", Naming.Parse("%original%.%ext%"));
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd") + "_scan.pdf", Naming.Parse("%date%_%original%.%ext%"));
            Assert.Matches("^[0-9]+-scan$", Naming.Parse("%rnd%-%original%"));
            // ParseSample shows placeholders instead of live values: the date format itself and a
            // sample file name.
            Assert.Equal("yyyy-MM-dd_SomeInputFile.pdf", Naming.ParseSample("%date%_%original%.%ext%"));
            Assert.Contains("\n%ext% - Default file extension.", Naming.GetHelp());
            // %pages% belongs to no added element and is left as written, while %ext% is still
            // replaced.
            Assert.Equal("%pages%.pdf", Naming.Parse("%pages%.%ext%"));
        }

        // ---- file and folder wrappers ----

        [Fact]
        public void Files_MoveCopyRenameAndFolderNames()
        {
            CIO.CFile Source = new CIO.CFile(Put("in.pdf", "new"));
            string sTarget = Put("out.pdf", "old");
            // Moving onto an existing file replaces its content, "old" becoming "new", and the
            // wrapper then points at the target path.
            Source.MoveTo(sTarget);
            Assert.Equal("new", File.ReadAllText(sTarget));
            Assert.Equal(sTarget, Source.FullPath);

            CIO.CDirectory Copies = new CIO.CDirectory(m_sDir, "copies");
            CIO.CFile Copy = Source.CopyTo(Copies);
            Assert.True(Copy.Exists);
            // After the source changes, a second copy leaves the existing copy unchanged and adds
            // no second file, as the count of 1 below confirms.
            File.WriteAllText(sTarget, "changed");
            Source.CopyTo(Copies);
            Assert.Equal("new", File.ReadAllText(Copy.FullPath));

            // Renaming to the name it already has must leave the file and its content as they are.
            Copy.Rename("renamed.pdf");
            Assert.Equal("renamed.pdf", Copy.Name);
            Copy.Rename("renamed.pdf");                                 // to the name it has
            Assert.Equal("new", File.ReadAllText(Copy.FullPath));
            Assert.True(Copies.HasFile("renamed.pdf"));
            Assert.Equal("copies", Copies.Name);
            Assert.Equal("copies", Copy.CDirectory.Name);
            Assert.True(Copies.WriteAllowed);
            Assert.Equal(1, Copies.GetFilesList().Count);
            Copies.Delete();
            Assert.False(Copies.Exists);
        }

        [Fact]
        public void Files_LockedFileIsWaitedForThenRefused()
        {
            CIO.CFile Locked = new CIO.CFile(Put("busy.pdf"));
            // An open stream with FileShare.None makes the file count as locked, so
            // WaitWhileLocked is expected to give up and throw a CWarning.
            using (new FileStream(Locked.FullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(Locked.Locked);
                CWarning Warning = Assert.Throws<CWarning>(() => Locked.WaitWhileLocked(1));
                Assert.Contains("File is locked.", Warning.Message);
            }
            // Once the stream is disposed the lock is gone, and a file that does not exist also
            // counts as unlocked.
            Assert.False(Locked.Locked);
            Assert.False(new CIO.CFile(Path.Combine(m_sDir, "none.pdf")).Locked);
        }

        [Fact]
        public void Files_SortBySizeAndName()
        {
            CIO.CFiles Files = new CIO.CFiles();
            // Contents of 3, 1 and 2 bytes sort as c, a, b by size, which differs from name order,
            // so each sort shows in the result.
            Files.Add(Put("b.pdf", "333"));
            Files.Add(Put("c.pdf", "1"));
            Files.Add(Put("a.pdf", "22"));
            Files.Sort(E_FileSort.Size);
            Assert.Equal(new[] { "c.pdf", "a.pdf", "b.pdf" }, Names(Files));
            Files.Sort(E_FileSort.Name);
            Assert.Equal(new[] { "a.pdf", "b.pdf", "c.pdf" }, Names(Files));
        }

        // ---- registry ----

        [Fact]
        public void Registry_RoundTripAndDelete()
        {
            const string sKey = @"Software\FrontEndTests\LanleTor";
            CRegistry.HKeyEnum Hkcu = CRegistry.HKeyEnum.HKEY_CURRENT_USER;
            CRegistry.SetStringKeyValue(Hkcu, sKey, "Folder", @"C:\Hot");
            CRegistry.SetIntKeyValue(Hkcu, sKey, "Seconds", 42);
            CRegistry.SetBoolKeyValue(Hkcu, sKey, "Active", true);

            Assert.Equal(@"C:\Hot", CRegistry.GetStringKeyValue(Hkcu, sKey, "Folder"));
            Assert.Equal(42, CRegistry.GetIntKeyValue(Hkcu, sKey, "Seconds"));
            Assert.True(CRegistry.GetBoolKeyValue(Hkcu, sKey, "Active"));
            // A value that is missing returns the default passed in, here 7.
            Assert.Equal(7, CRegistry.GetIntKeyValue(Hkcu, sKey, "Missing", 7));

            CRegistry.DeleteRegistryValue(Hkcu, sKey, "Folder");
            // After the value is deleted its default "none" comes back; after the whole key is
            // deleted a read there gives null.
            Assert.Equal("none", CRegistry.GetStringKeyValue(Hkcu, sKey, "Folder", "none"));
            CRegistry.DeleteRegistryKey(Hkcu, sKey);
            Assert.Null(CRegistry.GetRegistryKey(Hkcu, sKey, "Seconds"));
        }

        // ---- question box and message boxes ----

        [Fact]
        public void QuestionBox_AnswerAndDontAskAgain()
        {
            CQuestionBox Question = new CQuestionBox(false) { DefaultResult = DialogResult.Cancel };
            // Show blocks in a modal loop, so the box is answered by a WinForms timer that ticks
            // on this thread inside that loop; it stops itself at the first modal form it finds.
            System.Windows.Forms.Timer Click = new System.Windows.Forms.Timer { Interval = 500 };
            string sShown = null;
            Click.Tick += (s, e) =>
            {
                Form Box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (Box == null) return;
                Click.Stop();
                // Controls are flattened only one level deep, which reaches the box's label, check
                // box and buttons; "&No" carries the mnemonic ampersand.
                Control[] All = Box.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).ToArray();
                sShown = All.OfType<Label>().First().Text;
                All.OfType<CheckBox>().First().Checked = true;
                All.OfType<Button>().First(b => b.Text == "&No").PerformClick();
            };
            Click.Start();

            Assert.Equal(DialogResult.No, Question.Show("Move 3 files?"));
            Assert.Equal("Move 3 files?", sShown);
            Assert.True(Question.DontAsk);
            // With "don't ask" checked, the second Show returns DefaultResult, Cancel, not the
            // earlier No; the timer has stopped, so a box shown here would never be answered.
            Assert.Equal(DialogResult.Cancel, Question.Show("Again?"));
        }

        [Fact]
        public void Messages_AreSkippedWithoutDisplay()
        {
            // DISPLAY is saved and restored in finally, so later tests see it unchanged even when
            // an assertion fails.
            string sDisplay = Environment.GetEnvironmentVariable("DISPLAY");
            try
            {
                // Without DISPLAY the library treats the process as non-interactive and the
                // warning returns without showing a box; ":0" makes it interactive again.
                Environment.SetEnvironmentVariable("DISPLAY", null);
                Assert.False(CApplication.IsUserInteractive);
                CMessages.ShowWarningMessage("not shown");
                Environment.SetEnvironmentVariable("DISPLAY", ":0");
                Assert.True(CApplication.IsUserInteractive);
            }
            finally
            {
                Environment.SetEnvironmentVariable("DISPLAY", sDisplay);
            }
        }

        [Fact]
        public void PerformanceCounter_MeasuresElapsedSeconds()
        {
            CPerfomanceCounter Counter = new CPerfomanceCounter();
            Counter.Start();
            Thread.Sleep(120);
            float fSeconds = Counter.Finish();
            // After a 120 ms sleep the elapsed seconds must lie between 0.1 and 5, leaving room
            // for a slow machine.
            Assert.InRange(fSeconds, 0.1f, 5f);
            Assert.StartsWith("Execution time (sec): ", Counter.FinishFormatted());
        }
    }
}

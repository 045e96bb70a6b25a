/*
 * Exercises FileClient and AnnoViewer end to end. Each test instance writes a two-field job XML
 * into its own temp folder, activates a client and then reads, sets, saves and reloads job
 * settings, checks where the processing log goes, and opens a two-page TIFF in a viewer. Activate
 * has to run before LoadSettings: a client that was never activated still returns an empty string
 * from LoadSettings, yet reads nothing. Dispose removes the temp folder after every test.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Simple.FileEditor.Client;
using Simple.FileFunctions;
using Xunit;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's FileClient as its host (the example) joins it: activation, job settings, logging, New,
    /// and the AnnoViewer on a TIFF. The licence stand-in refuses, so the jobs after Activate are
    /// tried behind the licence check.
    /// </summary>
    public class FileClientTests : IDisposable
    {
        /// <summary>
        /// Holds three job sections (SCAN, INDEX and SEARCH) and two fields. The second field has
        /// TYPE Table and a TEMPLATE_SEPARATOR, which the settings tests below read back.
        /// </summary>
        private const string Job = @"<?xml version=""1.0"" encoding=""utf-8""?>
<SIMPLE_CONFIG><JALNONIX_JOB>
  <SCAN><SHOW_PROMPT>true</SHOW_PROMPT></SCAN>
  <INDEX><FIELD_LIST>
    <FIELD><NUMBER>1</NUMBER><NAME>Invoice</NAME><TYPE>OCR</TYPE><ZONE_X>100</ZONE_X></FIELD>
    <FIELD><NUMBER>2</NUMBER><NAME>Lines</NAME><TYPE>Table</TYPE><TEMPLATE_SEPARATOR>;</TEMPLATE_SEPARATOR></FIELD>
  </FIELD_LIST></INDEX>
  <SEARCH><WINDOW_LAYOUT>main=0,0,800,600</WINDOW_LAYOUT></SEARCH>
</JALNONIX_JOB></SIMPLE_CONFIG>";

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh folder named by a
        /// new GUID, and tests never share job or log files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fileclient-" + Guid.NewGuid().ToString("N"));
        private readonly string _job;

        public FileClientTests()
        {
            Directory.CreateDirectory(_dir);
            // Several later assertions compare against this exact path, for example ConfigFile and
            // LogFile.
            _job = Path.Combine(_dir, "job.xml");
            File.WriteAllText(_job, Job);
        }

        public void Dispose()
        {
            // Exceptions are swallowed so that a file still held open, such as the log or the
            // TIFF, does not turn cleanup into a test failure.
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        /// <summary>A client activated as the host does (hidden): an unregistered install.</summary>
        private static FileClient BehindLicenceCheck()
        {
            var client = new FileClient();
            // Activate is asserted true even on an install without a registration, so every later
            // call runs on an activated client.
            Assert.True(client.Activate(true));
            return client;
        }

        [Fact]
        public void UnregisteredInstallActivatesWithEveryFeatureLicenceOff()
        {
            var client = BehindLicenceCheck();
            // These three settings come from activation alone, before any job is loaded: the
            // licence name, e-mail switched off and trial switched on.
            Assert.Equal("Unregistered", client.GetSetting("LICENSE_NAME"));
            Assert.Equal("False", client.GetSetting("ENABLE_EMAIL"));
            Assert.Equal("True", client.GetSetting("ENABLE_TRIAL"));

            // not activated: the job is not read
            var idle = new FileClient();
            // An empty return is the success value elsewhere. Here the SHOW_PROMPT check on the
            // next line shows that nothing was actually read.
            Assert.Equal(string.Empty, idle.LoadSettings(_job));
            Assert.Equal(string.Empty, idle.GetSetting("SHOW_PROMPT"));
        }

        [Fact]
        public void LoadedJobSettingsAreAnswered()
        {
            var client = BehindLicenceCheck();
            // An empty string means the job loaded. The client also records the path it loaded
            // from.
            Assert.Equal(string.Empty, client.LoadSettings(_job));
            Assert.Equal(_job, client.ConfigFile);
            // The XML text "true" comes back as "True", so boolean settings are answered in
            // normalized form rather than as raw text.
            Assert.Equal("True", client.GetSetting("SHOW_PROMPT"));
            Assert.Equal("main=0,0,800,600", client.GetSetting("WINDOW_LAYOUT"));
            // USES_TABLE does not appear in the job, yet it answers "True" for this job, whose
            // second field is of TYPE Table.
            Assert.Equal("True", client.GetSetting("USES_TABLE"));
            // The index 1 selects the second FIELD, which is the one whose TEMPLATE_SEPARATOR is
            // ";".
            Assert.Equal(";", client.GetSetting("MATCH_SEPARATOR", 1));
            Assert.Equal(string.Empty, client.GetSetting("NO_SUCH_SETTING"));

            // A missing file gives a non-empty return, which is the error text. The test relies
            // only on it not being empty.
            Assert.NotEqual(string.Empty, client.LoadSettings(Path.Combine(_dir, "missing.xml")));
        }

        [Fact]
        public void SetSettingsAreSavedAndReadBack()
        {
            var client = BehindLicenceCheck();
            client.LoadSettings(_job);
            client.SetSetting("SHOW_PROMPT", "false");
            client.SetSetting("WINDOW_LAYOUT", "a=1");
            // After saving, the second FIELD holds ZONE_W 30, which is the fourth number in this
            // pipe-separated value.
            client.SetSetting("1", "2|10|20|30|40");
            client.SetSetting("SHOW_PROMPT", "not a bool");   // logged, the value stays
            var saved = Path.Combine(_dir, "saved.xml");
            // SaveSettings returns the path it wrote to.
            Assert.Equal(saved, client.SaveSettings(saved, false));

            var doc = new XmlDocument();
            doc.Load(saved);
            Assert.Equal("YT0x", doc.SelectSingleNode("//SEARCH/WINDOW_LAYOUT").InnerText);
            Assert.Equal("30", doc.SelectSingleNode("//FIELD_LIST/FIELD[2]/ZONE_W").InnerText);

            // A second, freshly activated client proves that the values come from the saved file
            // and not from the first client's memory.
            var reader = BehindLicenceCheck();
            Assert.Equal(string.Empty, reader.LoadSettings(saved));
            Assert.Equal("False", reader.GetSetting("SHOW_PROMPT"));
            Assert.Equal("a=1", reader.GetSetting("WINDOW_LAYOUT"));
        }

        [Fact]
        public void ProcessingLogGoesToTheLogFile()
        {
            // Diag.Level is static and shared by every test. It is restored in the finally block
            // so that a level changed here does not carry over into other tests.
            var level = Diag.Level;
            try
            {
                var client = BehindLicenceCheck();
                client.LoadSettings(_job);
                var log = Path.Combine(_dir, "process.log");
                // Level 4 and a log path are set before the e-mail call, so its refusal message
                // lands in this file.
                client.LogLevel = 4;
                client.LogFile = log;
                Assert.Equal(log, client.LogFile);

                // e-mail is not licensed: the client says so in its processing log and sends nothing
                var files = new[] { _job };
                // The file list is passed by ref. With e-mail unlicensed, the only observable
                // effect is the log line.
                client.EmailFiles(ref files, "someone@example.com", "Batch", "Body", true);
                Assert.Contains("Email is not licensed. Email will not be sent.", File.ReadAllText(log));
                client.FileSeparator = "-";
                client.LoadSettings(_job);                                    // the host's values stay
                // LogFile and FileSeparator were set by the host before the reload and keep their
                // values after it.
                Assert.Equal(log, client.LogFile);
                Assert.Equal("-", client.FileSeparator);

                // the job's own log files lie in Logs/<job name> beside the job file
                Assert.Equal(Path.Combine(_dir, "Logs", "job", "Index_2024-05-01.txt"), client.GetLogPath(1, "", new DateTime(2024, 5, 1)));
            }
            finally { Diag.Level = level; }
        }

        [Fact]
        public void NewReturns()
        {
            var client = BehindLicenceCheck();
            // The only expectation is that New returns without throwing on an activated client.
            client.New();
        }

        [Fact]
        public void AnnoViewerShowsTheFirstPageOfATiff()
        {
            var tif = Path.Combine(_dir, "two.tif");
            // The TIFF is written out from the embedded constant because AnnoViewer takes a file
            // path, not bytes.
            File.WriteAllBytes(tif, Convert.FromBase64String(TwoPageTiff));
            using (var form = new Form())
            using (var viewer = new AnnoViewer { Dock = DockStyle.Fill })
            {
                // The viewer is placed in a form before Image is set, so it is loaded inside a
                // real parent control.
                form.Controls.Add(viewer);
                viewer.Image = tif;
                // PageNumber is one-based: the first of the two pages is shown as 1.
                Assert.Equal(2, viewer.PageCount);
                Assert.Equal(1, viewer.PageNumber);
                // Only a non-zero depth is required, so the test does not tie itself to how the
                // viewer reports bilevel images.
                Assert.NotEqual(0, viewer.ColorDepth);
            }
        }

        // A two-page bilevel TIFF at 200 dpi (a bar and a circle; a bar and a line), as 006/example/sample.tif.
        private const string TwoPageTiff =
            "SUkqAMIAAAD//////yUgZr///////////////////////////////////////+P///////////////////yvAQupklgYmSyDXBA4" +
            "IHCBwToOEHCDpwg6dB1hB06dOnT9OnTp+nXdPda79P0/6f9P/0///W3X///+9bX//tf+1/a/tfV7Xte17Vr2rVq+rVq1asKGrVq1" +
            "DCtQwoYUMKGFDCgwUGCmSWBiV3BI//////////////////////////8AEAETAP4ABAABAAAAAgAAAAABAwABAAAAkAEAAAEBAwAB" +
            "AAAACAIAAAIBAwABAAAAAQAAAAMBAwABAAAABAAAAAYBAwABAAAAAAAAAAoBAwABAAAAAQAAABEBBAABAAAACAAAABIBAwABAAAA" +
            "AQAAABUBAwABAAAAAQAAABYBAwABAAAACAIAABcBBAABAAAAugAAABoBBQABAAAArAEAABsBBQABAAAAtAEAABwBAwABAAAAAQAA" +
            "ACgBAwABAAAAAgAAACkBAwACAAAAAAACAD4BBQACAAAA7AEAAD8BBQAGAAAAvAEAAJQFAADIAAAAAQAAAMgAAAABAAAAhetRAAAA" +
            "gADD9agAAAAAAs3MTAAAAAABzcxMAAAAgADNzEwAAAAAAo/C9QAAAAAQNxqgAAAAAAIrhwoAAAAgAP//////JSrKNhdlGwsyjYVZ" +
            "RsKMo2E2UbCTKNhtlGw0yjYDZRsBMo2MMo2SMo2Jso2Vso2UMo2CMo2Bso2Lso2EMo2GMo2Tso2rZRtUyjbVlG2jKNg2UbEMo2Qy" +
            "jY7KNqMo2myjb2UbcyjbGUbWyjaGUbOyjYdlGxqym5oym5mym5kym6Wym6Uym62ym60ym6yym6wym5Kym5Iym6qym6oym6mym6ky" +
            "m4Wym4Uym4Kym4Iym5aym5Yym5Wym5Uym5Sym5Qym4uym4sym4qym4oym4mym4kym42ym40ym4Gym4Eym5hlN0jKbk2U3VspuoZT" +
            "cIym4NlNy7KbiGU3GMpunZTetlN6mU31ZTfRlNw2U3IZTdDKbnZTejKbzZTf2U35lN8ZTe2U3hlN3ZTcdlNzVlLmjKXM2UuZMpdL" +
            "ZS6Uyl1tlLrTKXWWUusMpclZS5Iyl1VlLqjKXU2UupMpcLZS4UylwVlLgjKXLWUuWMpcrZS5UylyllLlDKXF2UuLMpcVZS4oylxN" +
            "lLiTKXG2UuNMpcDZS4EylzDKXSMpcmyl1bKXUMpcIylwbKXLspcQylxjKXTspetlL1MpfVlL6MpcNlLkMpdDKXOyl6MpebKX9lL8" +
            "yl8ZS9speGUu7KXHZS5qypGjKkZsqRkypJbKklMqS2ypLTKkssqSwypErKkSMqSqypKjKkpsqSkypBbKkFMqQKypAjKkWsqRYypF" +
            "bKkVMqRSypFDKkLsqQsypCrKkKMqQmypCTKkNsqQ0ypAbKkBMqRhlSSMqRNlSVsqShlSCMqQNlSLsqQhlSGMqSdlSrZUqmVLVlS0" +
            "ZUg2VIhlSQypHZUqMqU2VL2VLmVLGVK2VKGVJ2VIdlSNWVs0ZWzNlbMmVtLZW0plbW2VtaZW1llbWGVslZWyRlbVWVtUZW1NlbUm" +
            "VsLZWwplbBWVsEZWy1lbLGVsrZWyplbKWVsoZWxdlbFmVsVZWxRlbE2VsSZWxtlbGmVsDZWwJlbMMraRlbJsratlbUMrYRlbBsrZ" +
            "dlbEMrYxlbTsrdbK3Uyt6srejK2GytkMraGVs7K3Rlbmyt+yt8yt4yt2ytwytuytjsrZqyjRlGbKMmUlspKZS2ylplLLKWGUSsok" +
            "ZSqylRlKbKUmUFsoKZQKygRlFrKLGUVsoqZRSyigf/////+SkDNf///////////////////////////////////////x//////4A" +
            "IAIAEwD+AAQAAQAAAAIAAAAAAQMAAQAAAJABAAABAQMAAQAAAAgCAAACAQMAAQAAAAEAAAADAQMAAQAAAAQAAAAGAQMAAQAAAAAA" +
            "AAAKAQMAAQAAAAEAAAARAQQAAQAAAPwBAAASAQMAAQAAAAEAAAAVAQMAAQAAAAEAAAAWAQMAAQAAAAgCAAAXAQQAAQAAAJcDAAAa" +
            "AQUAAQAAAH4GAAAbAQUAAQAAAIYGAAAcAQMAAQAAAAEAAAAoAQMAAQAAAAIAAAApAQMAAgAAAAEAAgA+AQUAAgAAAL4GAAA/AQUA" +
            "BgAAAI4GAAAAAAAAyAAAAAEAAADIAAAAAQAAAIXrUQAAAIAAw/WoAAAAAALNzEwAAAAAAc3MTAAAAIAAzcxMAAAAAAKPwvUAAAAA" +
            "EDcaoAAAAAACK4cKAAAAIAA=";
    }
}

/*
 * Checks an activated FileClient on connection-string redaction, cloud text-engine parsing,
 * translation of a scanned page into a PDF, the procedure windows behind the scripting licence,
 * and page clean-up of a bilevel TIFF. Each test draws its input with System.Drawing, re-saves it
 * through Atalasoft as a TIFF with an explicit resolution, and then calls the client. Pixel checks
 * go through Dark, which marks each pixel of a rectangle whose brightness is below 0.5. Black
 * counts those pixels, and Rows counts the rows that hold any. The folder is made in the
 * constructor and removed in Dispose, and xUnit creates a new instance for each test, so every
 * test gets its own files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Simple.FileEditor.Client;
using Simple.FileFunctions;
using Simple.Workflow.Engine;
using Xunit;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's connection strings for logs and page clean-up, as the host calls them on the activated FileClient, and the
    /// jobs behind feature licences that the licence stand-in refuses (cloud OCR, translation, scripting procedure
    /// windows): each refused through FileClient, then tried behind the check as the client goes on after it.
    /// </summary>
    public class CleanUpAndLicensedTests : IDisposable
    {
        /// <summary>
        /// A new GUID suffix for each instance keeps tests from sharing files; the "N" format gives
        /// 32 hex digits with no hyphens.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N"));

        public CleanUpAndLicensedTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            // Failures during clean-up are swallowed, so Dispose never hides the test's own
            // result.
            try { Directory.Delete(_dir, true); } catch (Exception) { }
        }

        private string F(string name) { return Path.Combine(_dir, name); }

        /// <summary>
        /// Builds a client the way the host does: activate, write a job whose JALNONIX_JOB element
        /// wraps the given XML sections, then load it. Every call overwrites the same job.xml, so a
        /// second client in one test replaces the first client's file.
        /// </summary>
        private FileClient Client(string sections)
        {
            var client = new FileClient();
            Assert.True(client.Activate(true));
            File.WriteAllText(F("job.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><SIMPLE_CONFIG><JALNONIX_JOB>" + sections + "</JALNONIX_JOB></SIMPLE_CONFIG>");
            // LoadSettings returns an empty string on success, so any message fails the test here.
            Assert.Equal(string.Empty, client.LoadSettings(F("job.xml")));
            return client;
        }

        [Fact]
        public void ConnectionStringLosesOnlyItsSecrets()
        {
            var client = Client(string.Empty);
            // Only the PWD pair goes. Its braced value keeps the ";" inside the braces, and "}}"
            // stands for one literal brace, so the value ends at the last brace and Database
            // survives in its place.
            Assert.Equal("Driver={MariaDB ODBC 3.1 Driver};Server=127.0.0.1;Uid=frontend;Database=jobs",
                client.RedactConnectionString("Driver={MariaDB ODBC 3.1 Driver};Server=127.0.0.1;Uid=frontend;PWD={se;cr}}et};Database=jobs"));
            // A single-quoted value may also hold ";". Both the password and the account key are
            // removed, the text keeps the ";" after "sa", and the space that led into the removed
            // pair goes too.
            Assert.Equal("Server=db;User Id=sa;", client.RedactConnectionString("Server=db;User Id=sa; Password='a;b';AccountKey=xyz"));
        }

        [Fact]
        public void CloudTextEngineIsToldFromTheLocalEngines()
        {
            // The cloud OCR licence is off on this install, so the property is false and the
            // parsing is called directly below.
            Assert.False(Client(string.Empty).CloudOCREnabled);
            // what StartOCR reads from the job's text engine once the cloud OCR licence is on
            Assert.True(CloudOcrTarget.TryParse("Cloud:OpenAI:gpt-4o", out var provider, out var model));
            Assert.Equal("OpenAI gpt-4o", provider + " " + model);
            // With no model part, TryParse still succeeds and the model comes back as
            // CloudOcrTarget.TextMarker rather than empty.
            Assert.True(CloudOcrTarget.TryParse("Cloud:AWS", out provider, out model));
            Assert.Equal(CloudOcrTarget.TextMarker, model);
            // A local engine name is not a cloud value, and neither is the bare prefix with no
            // provider after it.
            Assert.False(CloudOcrTarget.IsCloudValue("FineReader"));
            Assert.False(CloudOcrTarget.IsCloudValue("Cloud:"));
        }

        [Fact]
        public void TranslationIsWrittenOverEachLine()
        {
            var scan = F("letter.tif");
            using (var bitmap = new Bitmap(850, 1100))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    // Two lines of 28-pixel text split by "\n", so the page holds two separate
                    // lines to translate.
                    g.DrawString("My house is very big\nOrder N", new Font("DejaVu Sans", 28, GraphicsUnit.Pixel), Brushes.Black, 100, 100);
                }
                bitmap.Save(F("letter.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            // Saved again through Atalasoft so that the TIFF carries 100 dpi.
            using (var page = new AtalaImage(F("letter.png"), 0, null)) { page.Resolution = new Dpi(100, 100, ResolutionUnit.DotsPerInch); page.Save(scan, new TiffEncoder(), null); }

            var client = Client("<OCR><LLM_TRANSLATE_TO>Spanish</LLM_TRANSLATE_TO></OCR>");
            // The PDF is written beside the source, named with "_" and the target language:
            // letter.tif becomes letter_Spanish.pdf.
            Assert.Equal(F("letter_Spanish.pdf"), client.TranslateDocument(scan));
            // An empty message means that the translation succeeded.
            Assert.Equal(string.Empty, client.LastTranslationMessage);
            // Runs pdftotext with "-" to print the PDF's text to standard output, so the tool must
            // be on the PATH. The text is split on newlines and form feeds, with empty pieces
            // dropped.
            var text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "\"" + F("letter_Spanish.pdf") + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
            // each line's own translation, over its own line
            Assert.Equal(new[] { "Mi casa es muy grande", "Orden N" }, text.Split(new[] { '\n', '\f' }, StringSplitOptions.RemoveEmptyEntries));

            // no translator from English to German is installed: nothing is written, and the client says why
            client = Client("<OCR><LLM_TRANSLATE_TO>German</LLM_TRANSLATE_TO></OCR>");
            // When nothing is translated, the returned path is empty rather than a file name.
            Assert.Equal(string.Empty, client.TranslateDocument(scan));
            Assert.StartsWith("The document was not translated", client.LastTranslationMessage);
        }

        [Fact]
        public void ProcedureWindowsEditAndListBehindTheScriptingLicence()
        {
            var client = Client(string.Empty);
            client.WorkflowInitialize(false); // an unattended host: the refusal is logged, not shown
            var sqb = F("export.sqb");
            // Without the scripting licence the edit is refused and returns false.
            Assert.False(client.WorkflowEditProcedure(sqb));
            // Returns nothing to check. The File.Exists assertion below shows that neither call
            // created the procedure file.
            client.WorkflowShowProcedures();
            Assert.False(File.Exists(sqb));

            // the editor the client opens after the check, on a new procedure
            using (var editor = new ProcedureEditorWindow(sqb))
            {
                // A parameter row is a name and a value. When the procedure runs, %Out% in a
                // step's file is replaced by this folder, which is why docs.csv lands in _dir.
                editor.Parameters.Rows.Add("Out", _dir);
                // A step row holds the action, the table name and the target file.
                editor.Steps.Rows.Add("WriteTable", "Documents", "%Out%/docs.csv");
                // Save returns an empty string when every row is valid, and the error text
                // otherwise.
                Assert.Equal(string.Empty, editor.Save());
            }
            // The table's Name must match the step's table argument, Documents.
            var docs = new HostDataTable { Name = "Documents" };
            docs.Columns.Add("Invoice");
            docs.AddRow(new[] { "1001" });
            // Run gets null and the host tables. WriteTable writes a header row and then one line
            // for each data row, as the CSV check below shows.
            Assert.True(Procedure.Load(sqb).Run(null, new List<HostDataTable> { docs }).Succeeded);
            Assert.Equal(new[] { "Invoice", "1001" }, File.ReadAllLines(F("docs.csv")));
            using (var editor = new ProcedureEditorWindow(sqb))
            {
                // Reopening reads the saved file, and the step's "file" cell still holds %Out%
                // unexpanded.
                Assert.Equal("%Out%/docs.csv", editor.Steps.Rows[0].Cells["file"].Value);
                // A row with no action makes Save return a message instead of succeeding.
                editor.Steps.Rows.Add(null, "Documents");
                Assert.Equal("Every step needs an action.", editor.Save());
            }
            // the list window: the folder's procedures, each run meeting the licence as RunJob does
            using (var list = new ProcedureListWindow(_dir))
            {
                // Procedures are listed by file name without the .sqb extension.
                Assert.Equal(new[] { "export" }, list.Procedures);
                // Run returns the licence refusal text instead of running the procedure.
                Assert.Equal("Scripting procedures are not included in this license.", list.Run("export"));
            }
        }

        [Fact]
        public void CleanUpRemovesBorderHoleSpecksAndSkew()
        {
            var client = Client(string.Empty);
            var file = F("scan.tif");
            using (var bitmap = new Bitmap(850, 1100))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 0, 0, 20, 1100); // the scanner's border
                    g.FillEllipse(Brushes.Black, 48, 538, 25, 25); // a punch hole, 1/4 inch
                    g.FillRectangle(Brushes.Black, 400, 300, 1, 1); // specks
                    g.FillRectangle(Brushes.Black, 700, 200, 2, 2);
                    // The rotation applies only to drawing done after it, so only the ten bars are
                    // tilted by 3 degrees.
                    g.RotateTransform(3);
                    for (int i = 0; i < 10; i++) { g.FillRectangle(Brushes.Black, 200, 400 + 40 * i, 500, 6); } // lines of text, skewed
                }
                bitmap.Save(F("scan.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            // The page is converted to 1 bit per pixel first, so the client receives a bilevel
            // TIFF.
            using (var page = new AtalaImage(F("scan.png"), 0, null).GetChangedPixelFormat(PixelFormat.Pixel1bppIndexed))
            {
                page.Resolution = new Dpi(100, 100, ResolutionUnit.DotsPerInch);
                page.Save(file, new TiffEncoder(), null);
            }
            // Dark pixels in the text area before clean-up. This is the baseline for the 80 to 120
            // percent band checked afterwards.
            var text = Black(file, new Rectangle(150, 350, 650, 550));
            // A 500-pixel bar tilted by 3 degrees falls about 26 pixels along its length, so each
            // of the ten bars spans about 32 rows and well over 250 rows hold black.
            Assert.True(Rows(file, new Rectangle(250, 350, 500, 550)) > 250);

            // One call with the clean-up switches on, rotation 0 and scale 0. It rewrites the file
            // in place, and the checks below read it back.
            client.ProcessFile(file, true, true, 0, true, true, false, false, false, false, 0);
            // The border strip is now white.
            Assert.Equal(0, Black(file, new Rectangle(0, 0, 25, 1100)));
            // The punch-hole area is white.
            Assert.Equal(0, Black(file, new Rectangle(40, 530, 40, 40)));
            // Both speck areas are white.
            Assert.Equal(0, Black(file, new Rectangle(390, 190, 320, 120)));
            Assert.InRange(Black(file, new Rectangle(150, 350, 650, 550)), text * 8 / 10, text * 12 / 10); // the text stays
            // Once straightened, each bar covers about its 6-pixel height, so the ten bars fill
            // fewer than 120 rows.
            Assert.True(Rows(file, new Rectangle(250, 350, 500, 550)) < 120); // ten straight lines

            // A missing input throws FileNotFoundException rather than returning quietly.
            Assert.Throws<FileNotFoundException>(() => client.ProcessFile(F("missing.tif"), true, true, 0, true, true, false, false, false, false, 0));
        }

        /// <summary>
        /// Reads the first frame and marks each pixel of the area whose brightness is below 0.5.
        /// The array is indexed [x, y] from the area's corner, and the area is expected to lie
        /// inside the page.
        /// </summary>
        private static bool[,] Dark(string file, Rectangle area)
        {
            using (var page = new AtalaImage(file, 0, null))
            {
                var dark = new bool[area.Width, area.Height];
                for (int y = 0; y < area.Height; y++)
                    for (int x = 0; x < area.Width; x++)
                        dark[x, y] = page.GetPixelColor(area.X + x, area.Y + y).GetBrightness() < 0.5;
                return dark;
            }
        }

        private static int Black(string file, Rectangle area) { return Dark(file, area).Cast<bool>().Count(d => d); }

        /// <summary>How many rows of the area hold a dark pixel.</summary>
        private static int Rows(string file, Rectangle area)
        {
            var dark = Dark(file, area);
            // Counts the rows y for which any x in the area is dark.
            return Enumerable.Range(0, area.Height).Count(y => Enumerable.Range(0, area.Width).Any(x => dark[x, y]));
        }
    }
}

/*
 * Drives FileClient's capture calls through one activated client that has loaded a seven-field job
 * and a vendor dictionary file from a per-test temp folder. The field indexes passed to
 * SearchTemplate, SearchDict, GetMatchingTable and GetMatchingField are zero-based, so index 2 is
 * the Date field (NUMBER 3). Barcode pages are drawn with ZXing writers, and the database
 * dictionary test creates and drops its own database over ODBC. Dispose stops OCR, removes the
 * temp folder and removes the _abbyy folder only when this test created it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Simple.FileEditor.Client;
using Simple.FileFunctions;
using Xunit;
using ZXing;
using ZXing.Common;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's capture jobs as the host joins them: scanning through 008's ScanProcess.exe, OCR
    /// through 004's OCR worker (both refuse behind their licence checks), barcodes read, matched
    /// to fields and kept in a sidecar, and the template, dictionary, date and table rules the
    /// fields are filled by.
    /// </summary>
    public class ScanOcrBarcodeTests : IDisposable
    {
        /// <summary>
        /// Fields 1 and 2 take barcodes with '#' digit templates. Field 3 lists two date templates
        /// separated by '|', field 4 uses a dictionary with up to 2 errors, field 5 reads a
        /// key-value pair, field 6 is a table, and field 7 refers to field 1's value.
        /// </summary>
        private const string Job = @"<?xml version=""1.0"" encoding=""utf-8""?>
<SIMPLE_CONFIG><JALNONIX_JOB>
  <BATCH><STOP_FILE>STOPFILE.txt</STOP_FILE></BATCH>
  <OCR><OCR_ENGINE>2</OCR_ENGINE></OCR>
  <INDEX><FIELD_LIST>
    <FIELD><NUMBER>1</NUMBER><NAME>Invoice</NAME><TYPE>Barcode</TYPE><TEMPLATE>INV-######</TEMPLATE><OCR_STRIP_FIXED_FRONT>true</OCR_STRIP_FIXED_FRONT></FIELD>
    <FIELD><NUMBER>2</NUMBER><NAME>Batch</NAME><TYPE>Barcode</TYPE><TEMPLATE>BATCH #</TEMPLATE></FIELD>
    <FIELD><NUMBER>3</NUMBER><NAME>Date</NAME><TYPE>OCR</TYPE><TEMPLATE>Date: %DATE%|Dated %DATE%</TEMPLATE><OCR_STRIP_FIXED_FRONT>true</OCR_STRIP_FIXED_FRONT></FIELD>
    <FIELD><NUMBER>4</NUMBER><NAME>Vendor</NAME><TYPE>OCR</TYPE><USE_DICTIONARY>true</USE_DICTIONARY><DICT_FILE>vendors.txt</DICT_FILE><DICT_ERROR>2</DICT_ERROR></FIELD>
    <FIELD><NUMBER>5</NUMBER><NAME>Total Due</NAME><TYPE>OCR</TYPE><TEMPLATE>%KV%Total Due</TEMPLATE></FIELD>
    <FIELD><NUMBER>6</NUMBER><NAME>Lines</NAME><TYPE>Table</TYPE><TEMPLATE>3,Item</TEMPLATE></FIELD>
    <FIELD><NUMBER>7</NUMBER><NAME>Order</NAME><TYPE>OCR</TYPE><TEMPLATE>%FIELD1%-##</TEMPLATE></FIELD>
  </FIELD_LIST></INDEX>
</JALNONIX_JOB></SIMPLE_CONFIG>";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The folder sits beside the running executable, which is where FileClient looks for the
        /// OCR worker.
        /// </summary>
        private readonly string _abbyy = Path.Combine(ApplicationInfo.EXEFolder, "ABBYY");
        /// <summary>
        /// Every test uses this client after the constructor has activated it and loaded the job,
        /// so the tests do not repeat that setup.
        /// </summary>
        private readonly FileClient _client = new FileClient();
        /// <summary>
        /// Set only when the _abbyy folder did not exist before the OCR test. Without this, Dispose
        /// could delete a folder that belongs to the machine.
        /// </summary>
        private bool _abbyyLaidOut;

        public ScanOcrBarcodeTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "job.xml"), Job);
            // Three lines give three dictionary entries. The trailing newline adds no empty entry,
            // as the Length check of 3 in the dictionary test shows.
            File.WriteAllText(Path.Combine(_dir, "vendors.txt"), "Acme Supplies\nGlobex Corporation\nInitech\n");
            Assert.True(_client.Activate(true));
            // The dictionary file is named relatively in the job, so it is found beside job.xml in
            // this folder.
            Assert.Equal(string.Empty, _client.LoadSettings(Path.Combine(_dir, "job.xml")));
        }

        public void Dispose()
        {
            // StopOCR runs first, so no worker started by RunOcr keeps files open while the folder
            // is deleted.
            try { _client.StopOCR(); } catch (Exception) { }
            try { Directory.Delete(_dir, true); } catch (Exception) { }
            if (_abbyyLaidOut) { try { Directory.Delete(_abbyy, true); } catch (Exception) { } }
        }

        /// <summary>A page with a Code 128 barcode at the top and a QR code below it.</summary>
        private string BarcodePage()
        {
            var file = Path.Combine(_dir, "page.png");
            // Sizes and margins are chosen so that both codes are large and well spaced on a
            // 1000x800 page and each can be read on its own.
            var code128 = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 600, Height = 120, Margin = 10 } };
            var qr = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 200, Height = 200, Margin = 4 } };
            using (var page = new Bitmap(1000, 800))
            {
                using (var g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    // The Code 128 code sits near the top and the QR code lower down. The joined
                    // result expects the Code 128 value first.
                    g.DrawImage(code128.Write("INV-004711"), 100, 80);
                    g.DrawImage(qr.Write("BATCH 7"), 600, 450);
                }
                // The page is saved as PNG, so a lossless image reaches the barcode reader.
                page.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void ScanFileStartsScanProcessWhichRefusesAnUnlicensedScan()
        {
            var file = Path.Combine(_dir, "scan.tif");
            // ScanFile returns at once. The work happens in a separate process, so completion is
            // polled.
            _client.ScanFile(file);
            var clock = Stopwatch.StartNew();
            // The loop polls every 200 ms and gives up after 60 seconds, so a hung scan fails the
            // assertion instead of blocking the test run.
            while (!_client.ScanDone() && clock.Elapsed.TotalSeconds < 60) { System.Threading.Thread.Sleep(200); }
            Assert.True(_client.ScanDone());
            // The refused scan leaves no output file behind.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void RunOcrHandsThePageToTheOcrWorkerWhichRefusesUnlicensed()
        {
            // The worker as FileClient finds it: 004's build in ABBYY beside the program.
            var built = Path.Combine(ApplicationInfo.EXEFolder, "..", "OCRFineReader");
            // This must be decided before CreateDirectory, because afterwards the folder always
            // exists.
            _abbyyLaidOut = !Directory.Exists(_abbyy);
            Directory.CreateDirectory(_abbyy);
            // The overwrite flag lets the copy run again over a folder left by an earlier run.
            foreach (var f in Directory.GetFiles(built)) { File.Copy(f, Path.Combine(_abbyy, Path.GetFileName(f)), true); }

            var output = Path.Combine(_dir, "out.pdf");
            // Without a worker nothing appears and the wait ends as timed out: false.
            Assert.True(_client.RunOcr(BarcodePage(), output, true, false, false, 5000, false, true, false));
            // No PDF is produced. The text output is a .txt file beside the requested output name,
            // and it exists but is empty.
            Assert.False(File.Exists(output));
            Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(_dir, "out.txt")));
        }

        [Fact]
        public void ReadBarcodesMatchesThemToFieldsAndKeepsThemInASidecar()
        {
            var page = BarcodePage();
            var sidecar = Path.Combine(_dir, "page.BARCODES");
            // The sidecar path is passed, so this call also writes the barcodes found to that
            // file. The return value joins them with '|', in the order the codes lie on the page.
            Assert.Equal("INV-004711|BATCH 7", _client.ReadBarcodes(page, "Unknown or all", false, 1, sidecar));
            // Field 1's template has OCR_STRIP_FIXED_FRONT set, so the fixed "INV-" part is
            // dropped and only the six digits are kept.
            Assert.Equal("004711", _client.GetBarcode(0));
            Assert.Equal("BATCH 7", _client.GetBarcode(1));
            // "BATCH 9" fits field 2's template "BATCH #", so the index returned is 1. Text that
            // fits no template gives -1.
            Assert.Equal(1, _client.GetMatchingField("BATCH 9", false));
            Assert.Equal(-1, _client.GetMatchingField("nothing", false));

            // The scan-time sidecar is read instead of the page, matched, and removed.
            var other = new FileClient();
            Assert.True(other.Activate(true));
            other.LoadSettings(Path.Combine(_dir, "job.xml"));
            Assert.True(other.HasBarcodeSidecar(page));
            Assert.True(other.LoadBarcodeSidecar(page));
            Assert.Equal("004711", other.GetBarcode(0));
            // Loading the sidecar deletes it. That is why the second load on the next line returns
            // false.
            Assert.False(File.Exists(sidecar));
            Assert.False(other.LoadBarcodeSidecar(page));

            // Only the types asked for are read.
            Assert.Equal("BATCH 7", _client.ReadBarcodes(page, "QR Code", false, 1));
            // Field 1's Code 128 value is gone, so each ReadBarcodes call replaces the barcodes
            // matched before it.
            Assert.Equal(string.Empty, _client.GetBarcode(0));
        }

        [Fact]
        public void TemplatesMatchAlternativesVariablesAndKeyValuePairs()
        {
            var text = "Invoice INV-004711\nDated 2024-03-12\nKEY-VALUE PAIRS\nTotal Due~ 1,234.00\n";
            // Index 2 is the Date field. Its first alternative "Date: %DATE%" finds nothing in
            // this text, so the second alternative matches, and stripping the fixed front leaves
            // only the date.
            Assert.Equal("2024-03-12", _client.SearchTemplate(text, 2));
            Assert.Equal("Dated %DATE%", _client.LastMatchedTemplate);
            // %KV% reads from the KEY-VALUE PAIRS section. The value follows the "~" after "Total
            // Due", with its leading space removed.
            Assert.Equal("1,234.00", _client.SearchTemplate(text, 4));

            // %FIELD1% in field 7's template is replaced by element 0 of CurrentFieldValues, so
            // the template becomes "A7-##".
            _client.CurrentFieldValues = new[] { "A7" };
            Assert.Equal("A7-15", _client.SearchTemplate("order A7-15", 6));

            // Passing the template as a string bypasses the job's fields. Lower-case "inv" still
            // finds "INV", so matching ignores case.
            Assert.Equal("INV-004711", _client.SearchTemplate(text, "inv-######"));
            Assert.Equal("004711", _client.SearchTemplate(text, "INV-######", true));
            // With the fourth flag set, the fixed text after the digits, " USD", is dropped from
            // the result.
            Assert.Equal("12.50", _client.SearchTemplate("Total 12.50 USD", "##.## USD", false, true));
            // With the last flag set, the template has to cover the whole text. Surrounding spaces
            // are allowed, as the next line shows, but other words are not.
            Assert.Equal(string.Empty, _client.SearchTemplate(text, "INV-######", false, false, false, "", true));
            Assert.Equal("INV-004711", _client.SearchTemplate(" INV-004711 ", "INV-######", false, false, false, "", true));
            // With the fifth flag set, the template is a regular expression. "47" followed by
            // digits matches "4711" inside "004711".
            Assert.Equal("4711", _client.SearchTemplate(text, @"47\d+", false, false, true));
            Assert.Equal(string.Empty, _client.SearchTemplate(text, "PO-#####"));
            // Characters 3 to 7 of the first line are "B2 C3", which is the result asserted for
            // the arguments 3, 0, 5 and 1.
            Assert.Equal("B2 C3", _client.GetTextRegion("A1 B2 C3\nD4 E5 F6", 3, 0, 5, 1));
            var values = new[] { "abcd", "abed" };
            // The two values differ in one of their four characters, and the comparison returns
            // "25.00".
            Assert.Equal("25.00", _client.GetFixedCheck("%COMPARE%FIELD1%%FIELD2%", ref values));
            values = new[] { "<order><id>7</id></order>" };
            // %XML/...% evaluates the path against the value given as XML. A path that finds no
            // node returns an empty string.
            Assert.Equal("7", _client.GetFixedCheck("%XML/order/id%", ref values));
            Assert.Equal(string.Empty, _client.GetFixedCheck("%XML/order/total%", ref values));
        }

        [Fact]
        public void DictionaryMatchesWithinTheAllowedErrors()
        {
            // "Corporatoin" lies within field 4's two allowed errors of "Globex Corporation". The
            // entry is found inside longer text and returned with its dictionary spelling.
            Assert.Equal("Globex Corporation", _client.SearchDict("from Globex Corporatoin, Main St", 3));
            // Matching ignores case, and the result is the dictionary's own spelling.
            Assert.Equal("Initech", _client.SearchDict("INITECH", 3));
            // "Globe Corp" is more than two errors away from every entry, so nothing matches.
            Assert.Equal(string.Empty, _client.SearchDict("Globe Corp", 3));
            Assert.Equal(3, _client.GetDict(3).Length);
        }

        [Fact]
        public void DictionaryIsReadFromTheJobsTableWhenNoFileHoldsIt()
        {
            const string server = "Driver=MariaDB Unicode;Server=127.0.0.1;Port=3306;User=frontend;Password=frontend";
            // A random suffix gives each run its own database, so parallel or repeated runs do not
            // collide.
            var database = "capture_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var connection = new System.Data.Odbc.OdbcConnection(server))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE DATABASE " + database;
                    command.ExecuteNonQuery();
                    command.CommandText = "CREATE TABLE " + database + ".lookup (vendor VARCHAR(60))";
                    command.ExecuteNonQuery();
                    // The NULL row checks that empty database values do not become dictionary
                    // entries.
                    command.CommandText = "INSERT INTO " + database + ".lookup VALUES ('Umbrella Corp'), ('Stark Industries'), (NULL)";
                    command.ExecuteNonQuery();
                }
                try
                {
                    var job = Path.Combine(_dir, "db-job.xml");
                    // DICT_FILE now names a column rather than a file. The inserted DATABASE
                    // section gives the source and the table, so the dictionary is read from the
                    // lookup table's vendor column.
                    File.WriteAllText(job, Job.Replace("<DICT_FILE>vendors.txt</DICT_FILE>", "<DICT_FILE>vendor</DICT_FILE>")
                        .Replace("<INDEX>", "<DATABASE><DATA_SOURCE>" + server + ";Database=" + database + "</DATA_SOURCE><DATA_TABLE>lookup</DATA_TABLE></DATABASE><INDEX>"));
                    Assert.Equal(string.Empty, _client.LoadSettings(job));
                    // The lower-case "l" in place of "I" is one error, within the allowed two.
                    Assert.Equal("Stark Industries", _client.SearchDict("Stark lndustries", 3));
                    // Three rows were inserted, but the NULL row is skipped, which leaves 2
                    // entries.
                    Assert.Equal(2, _client.GetDict(3).Length);
                }
                finally
                {
                    // The drop runs in finally so that a failed assertion still removes the
                    // database.
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "DROP DATABASE " + database;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        [Fact]
        public void DatesAreFoundNormalizedAndFormatted()
        {
            Assert.Equal("2024-03-12", _client.IsAnyDate("2024-03-12"));
            // The ordinal suffix and the doubled space are removed, and the date comes back in a
            // normalized month-name form.
            Assert.Equal("March 12, 2024", _client.IsAnyDate("March 12th,  2024"));
            // The digit groups of a number shaped like an identifier are not taken as a date.
            Assert.Equal(string.Empty, _client.IsAnyDate("123-45-6789"));
            // A run of eight digits without separators is not accepted as a date.
            Assert.Equal(string.Empty, _client.IsAnyDate("20240312"));
            Assert.Equal(string.Empty, _client.IsAnyDate("Batch 77"));
            // The format string uses lower-case "mm" for the month.
            Assert.Equal("12/03/2024", _client.FormatDate("2024-03-12", "dd/mm/yyyy"));
            // Text that is not a date is returned unchanged instead of being replaced by an empty
            // string.
            Assert.Equal("no date", _client.FormatDate("no date", "yyyy"));
            // The first alternative "Date: %DATE%" matches here. The date ends before "Page 1",
            // and stripping the fixed front leaves only the date.
            Assert.Equal("12 March 2024", _client.SearchTemplate("Date: 12 March 2024 Page 1", 2));
        }

        [Fact]
        public void TableFieldsTakeTheTableWithTheirColumnsAndTitle()
        {
            // Tables are given as TABLE_<n>_<columns> blocks, with cells split by '|' and rows by
            // '~'. The PAGE TEXT section that follows is not part of any table.
            var text = "\nTABLE_1_3\nQty|Item|Price~2|Pens|3.00~5|Pads|9.50~\n\nTABLE_2_2\nName|Value~a|b\n\nPAGE TEXT\nwhatever";
            // Field 1 is not a table, so the result is empty. Later calls pass no text at all yet
            // still find tables, so the tables come from this call's text.
            Assert.Equal(string.Empty, _client.GetMatchingTable(0, text));
            // Field 6's template "3,Item" selects the three-column table that has an Item column.
            // The trailing '~' is dropped from the result.
            Assert.Equal("Qty|Item|Price~2|Pens|3.00~5|Pads|9.50", _client.GetMatchingTable(5, string.Empty));
            // Field 5 is a key-value field, not a table, so nothing is returned.
            Assert.Equal(string.Empty, _client.GetMatchingTable(4, string.Empty));
        }

        [Fact]
        public void FieldsMissingAfterOcrAreCompletedFromTheCachedPairs()
        {
            var page = Path.Combine(_dir, "scan1.tif");
            // The text file shares scan1.tif's base name and so stands for that page's OCR text.
            // "Total  Due" has a doubled space, and Vendor has an empty value.
            File.WriteAllText(Path.Combine(_dir, "scan1.txt"), "page text\n\nKEY-VALUE PAIRS\n\nTotal  Due~99.10\nVendor~\n");
            // The LLM stand-in answers nothing for what the cache lacks.
            Assert.Equal(new[] { "Total Due", "99.10", "Vendor", "" }, _client.CompleteFieldsWithLlm(page, "Total Due\u001FVendor"));
        }
    }
}

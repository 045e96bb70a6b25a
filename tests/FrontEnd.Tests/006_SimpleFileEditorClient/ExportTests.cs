/*
 * Runs the file editor client's export operations end to end against local fixtures: a temporary
 * folder, a uniquely named database on the local ODBC server, and loopback HTTP, SMTP, IMAP and
 * TCP listeners on free ports. xUnit builds a new instance for each test, so every test gets its
 * own folder and database name, and Dispose removes both. Most tests get a client from Client,
 * which activates it hidden and loads a job built from the given sections, then call one export
 * method. They then check the files, rows or server traffic it left behind. Where the client
 * refuses a feature for licensing, the test calls the library class the client would call next,
 * with the same settings.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Simple.ControlLibrary;
using Simple.FileEditor.Client;
using Simple.FileFunctions;
using Simple.Workflow;
using Simple.Workflow.Engine;
using Xunit;

namespace FrontEnd.Tests.FileEditorClientTests
{
    /// <summary>
    /// 006's export jobs as the host (the example) joins them: XSLT exports and reports, Concordance
    /// load files, child-table rows and full text on the local MariaDB (ODBC), web upload and
    /// download, e-mail over SMTP/IMAP, PDF/A and image properties, DLL export and autofill,
    /// QuickBooks batches and the job hand-off. The licence stand-in refuses every feature, so
    /// e-mail and procedures are tried behind that check by calling what the code calls after it.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// No Database key here: Database() appends one for the per-test database, and Dispose uses
        /// this server-level string to drop it.
        /// </summary>
        private const string Odbc = "Driver=MariaDB Unicode;Server=127.0.0.1;Port=3306;User=frontend;Password=frontend;";
        /// <summary>
        /// The "N" format gives 32 hex digits with no separators, so each instance gets a new
        /// folder under the temp path.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fileclient-export-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Eight hex digits from a GUID keep the name to letters, digits and underscores, so it can
        /// stand unquoted in the CREATE and DROP statements.
        /// </summary>
        private readonly string _db = "fc_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public ExportTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            // Each cleanup step has its own try so a locked file or an unreachable server doesn't
            // skip the other step or fail the test after it ran.
            try { Directory.Delete(_dir, true); } catch (Exception) { }
            try { Sql(Odbc, "DROP DATABASE IF EXISTS " + _db); } catch (Exception) { }
        }

        /// <summary>
        /// Writes into the test folder and returns the full path; File.WriteAllText replaces an
        /// existing file, which later steps rely on to rewrite index and job files.
        /// </summary>
        private string Write(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>A client activated as the host does (hidden) with a job of the given sections loaded.</summary>
        private FileClient Client(string sections)
        {
            var client = new FileClient();
            // The true argument activates the client hidden; a false result fails the test before
            // any job is loaded.
            Assert.True(client.Activate(true));
            // Every call rewrites job.xml, so a test that builds several clients loads each one's
            // own sections in turn.
            var job = Write("job.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><SIMPLE_CONFIG><JALNONIX_JOB>" + sections + "</JALNONIX_JOB></SIMPLE_CONFIG>");
            // LoadSettings reports success as an empty string; any other text is its error and
            // fails here.
            Assert.Equal(string.Empty, client.LoadSettings(job));
            return client;
        }

        /// <summary>A file of 006's example, found from where the tests run or else from where this file was built.</summary>
        private static string Example(string name, [System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            DirectoryInfo dir = null;
            // The test run's base directory is searched first and the folder of this source file,
            // supplied by CallerFilePath, second. This means the example is found both from a
            // build output folder and from the source tree.
            foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(source) })
            {
                // Climbs parent by parent until a folder holds 006_SimpleFileEditorClient/example;
                // dir ends null when the root is passed without a match, which sends the search to
                // the next start.
                for (dir = new DirectoryInfo(start); dir != null && !Directory.Exists(Path.Combine(dir.FullName, "006_SimpleFileEditorClient", "example")); dir = dir.Parent) { }
                if (dir != null) { break; }
            }
            return Path.Combine(dir.FullName, "006_SimpleFileEditorClient", "example", name);
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick an unused loopback port; the listener is stopped at
            // once and only the number is handed on.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // ---- XSLT export jobs and reports ----

        private string ExportJob(string extra)
        {
            // The first and third rows share a quoted customer value that contains a comma, which
            // tests CSV quoting and, in ExportJobRules, the unique check.
            Write("index.csv", "1001,\"Smith, Anna\",a.tif\n1002,Jones,b.tif\n1003,\"Smith, Anna\",c.tif\n");
            foreach (var f in new[] { "a.tif", "b.tif", "c.tif" }) { Write(f, "image"); }
            File.Copy(Example("export/Contentverse.xslt"), Path.Combine(_dir, "Contentverse.xslt"));
            File.Copy(Example("export/ContentverseSingle.xslt"), Path.Combine(_dir, "ContentverseSingle.xslt"));
            // The %CONFIGFILEFOLDER% placeholders resolve to the folder holding export.xml, which
            // is _dir, as the output path asserted below shows. Extra settings go just before the
            // closing tag, and later steps edit the job by string replacement on that tag.
            return Write("export.xml", "<EXPORT_JOB><IMAGE_FOLDER>%CONFIGFILEFOLDER%</IMAGE_FOLDER><OUTPUT_FILE>%CONFIGFILEFOLDER%/out.xml</OUTPUT_FILE>"
                + "<XSLT_FILE>%CONFIGFILEFOLDER%/Contentverse.xslt</XSLT_FILE><FIELD_NAMES>Invoice,Customer,Image</FIELD_NAMES>"
                + "<FIELD_TYPES>Text,Text,File</FIELD_TYPES><SOURCE_FILES_LEAVE>true</SOURCE_FILES_LEAVE>" + extra + "</EXPORT_JOB>");
        }

        /// <summary>
        /// Three index rows become three DOCUMENT elements; the quoted customer comes through
        /// whole, and each FILE is the image folder joined to the row's file name.
        /// </summary>
        [Fact]
        public void ExportJobTransformsTheIndexFileThroughItsStylesheet()
        {
            var client = Client(string.Empty);
            var job = ExportJob(string.Empty);
            var index = Path.Combine(_dir, "index.csv");
            var output = client.RunExportJob(job, index, "", "", "", "", "", "", false, true, false);
            Assert.Equal(Path.Combine(_dir, "out.xml"), output);
            var xml = new XmlDocument();
            xml.Load(output);
            Assert.Equal(3, xml.SelectNodes("/IMPORT/DOCUMENT").Count);
            Assert.Equal("Smith, Anna", xml.SelectSingleNode("/IMPORT/DOCUMENT[1]/INDEX[@name='Customer']").InnerText);
            Assert.Equal(Path.Combine(_dir, "b.tif"), xml.SelectSingleNode("/IMPORT/DOCUMENT[2]/FILE").InnerText);
            // With the last argument false the index file is kept after the export.
            Assert.True(File.Exists(index));
        }

        /// <summary>
        /// Walks one export job through the unique check, each way of handling an existing output,
        /// image moving and a missing configuration, reusing the files each step leaves behind.
        /// </summary>
        [Fact]
        public void ExportJobRules()
        {
            var client = Client(string.Empty);
            var index = Path.Combine(_dir, "index.csv");
            // the single-file stylesheet: one document holding every image; unique-check fields drop repeats
            var job = ExportJob(string.Empty);
            // With "Customer" as the unique-check field, row 3 repeats row 1's customer and is
            // dropped. Three rows yield two FILE entries inside the single document that this call
            // produces.
            var output = client.RunExportJob(job, index, "", "", "", "", "", "Customer", true, true, false);
            var xml = new XmlDocument();
            xml.Load(output);
            Assert.Equal(1, xml.SelectNodes("/IMPORT/DOCUMENT").Count);
            Assert.Equal(2, xml.SelectNodes("/IMPORT/DOCUMENT/FILE").Count);

            // an output that exists already: refused, saved beside, or (batch defaults) overwritten and the index file removed
            Assert.Equal(string.Empty, client.RunExportJob(job, index, "", "", "", "", "", "", false, true, false));
            Assert.Contains("exists already", client.ErrorMessage);
            File.WriteAllText(job, File.ReadAllText(job).Replace("</EXPORT_JOB>", "<DUPLICATES_SAVE_BOTH>true</DUPLICATES_SAVE_BOTH></EXPORT_JOB>"));
            // With DUPLICATES_SAVE_BOTH the new output takes a _2 suffix before the extension
            // instead of being refused.
            Assert.Equal(Path.Combine(_dir, "out_2.xml"), client.RunExportJob(job, index, "", "", "", "", "", "", false, true, false));
            // With the last argument true the existing out.xml is overwritten, its path returned,
            // and the index file deleted.
            Assert.Equal(output, client.RunExportJob(job, index, "", "", "", "", "", "", false, true, true));
            Assert.False(File.Exists(index));

            // images are moved beside the output unless the job leaves them
            Write("index.csv", "1004,Brown,a.tif\n");
            // Removing SOURCE_FILES_LEAVE makes the export move the images rather than leave them.
            File.WriteAllText(job, File.ReadAllText(job).Replace("<SOURCE_FILES_LEAVE>true</SOURCE_FILES_LEAVE>", string.Empty));
            // The output goes into a sub folder that doesn't exist yet; the image follows it there
            // and the output refers to the moved path.
            var moved = client.RunExportJob(job, index, "", Path.Combine(_dir, "sub", "moved.xml"), "", "", "", "", false, true, false);
            Assert.True(File.Exists(Path.Combine(_dir, "sub", "a.tif")));
            Assert.False(File.Exists(Path.Combine(_dir, "a.tif")));
            Assert.Contains(Path.Combine(_dir, "sub", "a.tif"), File.ReadAllText(moved));

            // A configuration that can't be read yields an empty result rather than an exception,
            // with the reason in ErrorMessage.
            Assert.Equal(string.Empty, client.RunExportJob(Path.Combine(_dir, "missing.xml"), index, "", "", "", "", "", "", false, true, false));
            Assert.StartsWith("Could not parse export configuration", client.ErrorMessage);
        }

        /// <summary>
        /// The report stylesheet is applied to a semicolon-separated index and produces an HTML
        /// file. A missing index gives an empty path and an error message.
        /// </summary>
        [Fact]
        public void TransformReportIsBuiltFromTheIndexFile()
        {
            var client = Client(string.Empty);
            var index = Write("index.txt", "1001;Smith\n1002;Jones\n");
            var report = client.BuildTransformReport(Example("export/Report.xslt"), index, "", ";", 0);
            try
            {
                Assert.EndsWith(".html", report);
                var html = File.ReadAllText(report);
                Assert.Contains("2 document(s)", html);
                Assert.Contains("<td>Jones</td>", html);
            }
            finally { File.Delete(report); }
            Assert.Equal(string.Empty, client.BuildTransformReport(Example("export/Report.xslt"), Path.Combine(_dir, "none.txt"), "", ";", 0));
            Assert.Contains("Index file not found", client.ErrorMessage);
        }

        // ---- Concordance load files ----

        [Fact]
        public void DatAndOptLoadFilesAreWrittenAndPagesMoved()
        {
            var client = Client(string.Empty);
            Write("DOC000007.tif", "p1");
            Write("DOC000008.tif", "p2");
            Write("DOC000007.txt", "page one");
            Write("DOC000009.tif", "next document");
            var dat = Path.Combine(_dir, "load.dat");
            // Names and values are parallel arrays. The pair with an empty name is left out of
            // both lines, and the header and record carry five fields where six were given.
            var names = new[] { "BEGDOC", "ENDDOC", "PAGES", "", "Invoice", "TEXTFILE" };
            var values = new[] { "", "", "", "dropped", "10\r\n01", "" };
            // Start number 7 and page count 2 fill the empty fields: BEGDOC DOC000007, ENDDOC
            // 7+2-1 = 8 as DOC000008, PAGES 2. The folder argument ends in a slash.
            client.CreateDatAndOpt(ref values, ref names, "VOL1", 7, 2, dat, _dir + "/");
            Assert.Equal(string.Empty, client.ErrorMessage);

            var lines = File.ReadAllLines(dat, Encoding.UTF8);
            Assert.Equal("þBEGDOCþ\u0014þENDDOCþ\u0014þPAGESþ\u0014þInvoiceþ\u0014þTEXTFILEþ", lines[0]);
            // The line break inside "10\r\n01" is written as ® so the record stays on one line.
            Assert.Equal("þDOC000007þ\u0014þDOC000008þ\u0014þ2þ\u0014þ10®01þ\u0014þ\\Text\\DOC000007.txtþ", lines[1]);
            // Image key, volume and relative path on each page; Y and the page count appear only
            // on a document's first page.
            Assert.Equal(new[] { "DOC000007,VOL1,\\Images\\DOC000007.tif,Y,,,2", "DOC000008,VOL1,\\Images\\DOC000008.tif,,,," },
                File.ReadAllLines(Path.Combine(_dir, "load.opt")));
            Assert.True(File.Exists(Path.Combine(_dir, "Images", "DOC000008.tif")));
            Assert.Equal("page one", File.ReadAllText(Path.Combine(_dir, "Text", "DOC000007.txt")).Trim());
            Assert.True(File.Exists(Path.Combine(_dir, "DOC000009.tif")));
        }

        // ---- database: child-table rows and the full text of index records ----

        private static int Sql(string connection, string sql)
        {
            // One connection per statement; the result is the affected row count from
            // ExecuteNonQuery.
            using (var c = new OdbcConnection(connection))
            {
                c.Open();
                using (var command = new OdbcCommand(sql, c)) { return command.ExecuteNonQuery(); }
            }
        }

        private static List<string> Rows(string connection, string sql)
        {
            var rows = new List<string>();
            using (var c = new OdbcConnection(connection))
            {
                c.Open();
                using (var reader = new OdbcCommand(sql, c).ExecuteReader())
                {
                    // Columns are joined with |, and Convert.ToString turns DBNull into an empty
                    // string, which is why unset columns read as "||" in the assertions.
                    while (reader.Read()) { rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader[i])))); }
                }
            }
            return rows;
        }

        private string Database()
        {
            // The database is created under the server-level connection, then both tables under a
            // connection that names it.
            Sql(Odbc, "CREATE DATABASE " + _db);
            var connection = Odbc + "Database=" + _db + ";";
            Sql(connection, "CREATE TABLE documents (image VARCHAR(255), full_text TEXT, pages INT)");
            // line_items is the child table: invoice holds the parent's key, filled from index
            // field 1.
            Sql(connection, "CREATE TABLE line_items (qty VARCHAR(20), item VARCHAR(100), invoice VARCHAR(20))");
            return connection;
        }

        private string DatabaseJob(string connection, string lineTemplate)
        {
            // Field 2 is a Table field whose cells OCR splits on | and whose rows split on ~. Its
            // rows go to line_items as qty and item, with invoice taken from field 1. The DATABASE
            // section names the documents columns for image, full text and page count.
            return "<BATCH><OUTPUT>" + _dir + "</OUTPUT></BATCH><INDEX><FIELD_LIST>"
                + "<FIELD><NUMBER>1</NUMBER><NAME>Invoice</NAME></FIELD>"
                + "<FIELD><NUMBER>2</NUMBER><NAME>Lines</NAME><TYPE>Table</TYPE><TEMPLATE>" + lineTemplate + "</TEMPLATE><TABLE_NAME>line_items</TABLE_NAME>"
                + "<TABLE_COLUMNS><COLUMN>qty</COLUMN><COLUMN>item</COLUMN></TABLE_COLUMNS><TABLE_FOREIGN_KEY>invoice</TABLE_FOREIGN_KEY>"
                + "<TABLE_FOREIGN_KEY_SOURCE>FIELD:1</TABLE_FOREIGN_KEY_SOURCE></FIELD></FIELD_LIST></INDEX>"
                + "<OCR><OCR_DICT_SEPARATOR>|</OCR_DICT_SEPARATOR><OCR_ROW_SEPARATOR>~</OCR_ROW_SEPARATOR></OCR>"
                + "<DATABASE><DATABASE_MODE>IndexDatabase</DATABASE_MODE><DATA_SOURCE>" + connection + "</DATA_SOURCE><DATA_TABLE>documents</DATA_TABLE>"
                + "<IMAGE_FIELD>image</IMAGE_FIELD><FULL_TEXT_FIELD>full_text</FULL_TEXT_FIELD><PAGE_COUNT_FIELD>pages</PAGE_COUNT_FIELD></DATABASE>";
        }

        /// <summary>
        /// Value "Qty|Item~2|Widget~~5|Bolt" splits into a header row, two data rows and an empty
        /// row between them. Template "z,0" skips the header, and the empty row is not written.
        /// Each written row gets INV-7 from field 1, giving exactly two rows.
        /// </summary>
        [Fact]
        public void TableFieldRowsGoIntoTheirChildTable()
        {
            var connection = Database();
            var client = Client(DatabaseJob(connection, "z,0"));
            Assert.True(client.UsesTableDbExport());
            var values = new[] { "INV-7", "Qty|Item~2|Widget~~5|Bolt" };
            Assert.Equal(string.Empty, client.ExportTableRows(connection, ref values, "out.pdf", "B1", 5));
            // the template marks the first row a header: it is not written
            Assert.Equal(new[] { "2|Widget|INV-7", "5|Bolt|INV-7" }, Rows(connection, "SELECT qty, item, invoice FROM line_items ORDER BY qty"));
        }

        [Fact]
        public void TableFieldRowsAreWrittenAllOrNone()
        {
            var connection = Database();
            // Shrinking qty to two characters makes the "123456" row fail on insert.
            var client = Client(DatabaseJob(connection, "z,-1"));
            Sql(connection, "ALTER TABLE line_items MODIFY qty VARCHAR(2)");
            var values = new[] { "INV-8", "1|Nut~123456|Too long" };
            Assert.StartsWith("Could not write rows for table field 'Lines' to table 'line_items'", client.ExportTableRows(connection, ref values, "out.pdf", "B1", 5));
            // After the failure the child table holds no rows at all, not even the one that
            // fitted.
            Assert.Empty(Rows(connection, "SELECT * FROM line_items"));
            values = new[] { "INV-8", "1|Nut" };
            // A connection to a database that doesn't exist fails earlier, with a different
            // message from a failed row write.
            Assert.StartsWith("Table field export failed", client.ExportTableRows(Odbc + "Database=no_such_db;", ref values, "out.pdf", "B1", 5));
        }

        [Fact]
        public void FullTextOfTheIndexRecordIsUpdated()
        {
            // Two index records exist; only the one whose image column matches is updated.
            var connection = Database();
            Sql(connection, "INSERT INTO documents (image) VALUES ('sample.tif'), ('other.tif')");
            // The example image is copied beside the job so its page count can be read; the
            // expected count is 2.
            File.Copy(Example("sample.tif"), Path.Combine(_dir, "sample.tif"));
            var client = Client(DatabaseJob(connection, string.Empty));
            // UpdateText returns the number of records it changed, here 1.
            Assert.Equal(1, client.UpdateText("sample.tif", "Invoice 7 text"));
            Assert.Equal(new[] { "other.tif||", "sample.tif|Invoice 7 text|2" }, Rows(connection, "SELECT image, full_text, pages FROM documents ORDER BY image"));
        }

        // ---- web upload and download ----

        /// <summary>An HTTP listener on 127.0.0.1 answering each request with the handler.</summary>
        private static HttpListener Http(out string url, Action<HttpListenerContext> handler)
        {
            // A free loopback port becomes the listener's prefix; the caller gets the URL through
            // the out parameter.
            url = "http://127.0.0.1:" + FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The background thread serves requests one at a time until the listener is disposed.
            // GetContext then throws and the thread returns, and IsBackground keeps the thread
            // from holding the test process open.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    handler(context);
                    // Closing the response sends whatever the handler wrote and ends that request.
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, int status, string body)
        {
            // The status must be set before the first body write, because the headers go out with
            // it.
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void WebUploadPostsTheFileAndFieldsAndReadsTheAnswer()
        {
            var client = Client(string.Empty);
            var file = Write("doc.pdf", "PDF-CONTENT");
            string received = null;
            string url;
            using (var server = Http(out url, c =>
            {
                // The raw multipart body is kept for the assertions on its parts.
                received = new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.Headers.Add("X-Document-Id", "D-42");
                // Only /upload gets 201; any other path gets 500 with the same JSON body.
                Answer(c, c.Request.Url.AbsolutePath == "/upload" ? 201 : 500, "{\"id\": \"77\", \"pages\": 3}");
            }))
            {
                var names = new[] { "Invoice", "Customer" };
                var values = new[] { "1001", "Smith" };
                Assert.Equal(string.Empty, client.WebUpload(file, url + "upload", ref names, ref values));
                // Each field is a multipart part: name header, blank line, value, CRLF.
                Assert.Matches("name=\"Invoice\"\r\n\r\n1001\r\n", received);
                // The file part carries the file name, one more header line (its content type), a
                // blank line and the file bytes.
                Assert.Matches("filename=\"doc.pdf\"[^\n]*\r\n[^\n]*\r\n\r\nPDF-CONTENT\r\n", received);
                // GetUploadValue resolves placeholders from the last answer. %HTTP_STATUS% gives
                // the status code, and %SERVERRESPONSE:name% gives a response header or a
                // top-level JSON value.
                Assert.Equal("201", client.GetUploadValue("%HTTP_STATUS%"));
                Assert.Equal("D-42", client.GetUploadValue("%SERVERRESPONSE:X-Document-Id%"));
                Assert.Equal("77", client.GetUploadValue("%SERVERRESPONSE:id%"));
                Assert.Equal("3", client.GetUploadValue("%SERVERRESPONSE:pages%"));

                // The 500 answer comes back as an error string naming the URL and status, and the
                // same text is kept in ErrorMessage.
                var error = client.WebUpload(file, url + "other", ref names, ref values);
                Assert.StartsWith("The upload to " + url + "other failed: HTTP 500", error);
                Assert.Equal(error, client.ErrorMessage);
            }
        }

        [Fact]
        public void WebDownloadSavesTheAnswer()
        {
            var client = Client(string.Empty);
            string url;
            using (var server = Http(out url, c => Answer(c, c.Request.Url.AbsolutePath == "/files/report.txt" ? 200 : 404, "report body")))
            {
                // Given a folder, the download is saved under the URL's file name, report.txt.
                Assert.Equal(string.Empty, client.WebDownload(url + "files/report.txt", _dir));
                Assert.Equal("report body", File.ReadAllText(Path.Combine(_dir, "report.txt")));
                // A 404 yields an error naming the URL and leaves no file at the target path.
                Assert.StartsWith("The download of " + url + "missing.txt failed", client.WebDownload(url + "missing.txt", Path.Combine(_dir, "m.txt")));
                Assert.False(File.Exists(Path.Combine(_dir, "m.txt")));
            }
        }

        [Fact]
        public void SharePointUploadIsRefusedWithoutItsLicence()
        {
            var client = Client(string.Empty);
            client.SharePointConnect("http://127.0.0.1:1/sites/x", false, string.Empty, false);
            // Connecting doesn't fail the client; the refusal comes from the upload call itself.
            Assert.StartsWith("SharePoint upload is not included", client.SharePointUploadAndSetData(Write("a.pdf", "x"), "http://127.0.0.1:1/sites/x", string.Empty));
        }

        // ---- e-mail over SMTP and IMAP (behind the e-mail licence) ----

        /// <summary>A line-based listener on 127.0.0.1 that serves one connection with the dialogue.</summary>
        private static int Serve(Action<StreamReader, Stream> dialogue)
        {
            // Port 0 again; the port is read after Start, so it is known before the thread
            // accepts.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // Exactly one connection is accepted, and the listener stops after it either
                    // way. Exceptions from a client hanging up are swallowed so the background
                    // thread ends quietly.
                    using (var socket = listener.AcceptTcpClient())
                    using (var stream = socket.GetStream())
                    {
                        dialogue(new StreamReader(stream, Encoding.ASCII), stream);
                    }
                }
                catch (Exception) { }
                finally { listener.Stop(); }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void Say(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void SmtpSendsTheMessageWithItsAttachment()
        {
            var data = new StringBuilder();
            var recipients = new List<string>();
            // A minimal SMTP server: it greets with 220 and answers EHLO and the other commands
            // with 250. It records each RCPT line, reads DATA until a lone "." line, and ends on
            // QUIT.
            var port = Serve((reader, stream) =>
            {
                Say(stream, "220 localhost ESMTP\r\n");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO") { Say(stream, "250 localhost\r\n"); }
                    else if (verb == "RCPT") { recipients.Add(line); Say(stream, "250 ok\r\n"); }
                    else if (verb == "DATA")
                    {
                        Say(stream, "354 go\r\n");
                        while ((line = reader.ReadLine()) != "." && line != null) { data.AppendLine(line); }
                        Say(stream, "250 queued\r\n");
                    }
                    else if (verb == "QUIT") { Say(stream, "221 bye\r\n"); return; }
                    else { Say(stream, "250 ok\r\n"); }
                }
            });
            // what EmailFiles does after the licence check, with the job's mail settings
            var mail = new Simple.ControlLibrary.SmtpClient { User = "scanner@example.com", smtpHost = "127.0.0.1:" + port, Pwd = "secret" };
            // Two To recipients in one "; " list plus one blind-copy address make three RCPT
            // commands; the blind copy must not appear in the message text.
            mail.SendEmail("scanner@example.com", "anna@example.com; bob@example.com", "", "audit@example.com", "Batch 7", "<p>See attached</p>", true,
                new[] { Write("batch.pdf", "PDF-CONTENT") });
            var message = data.ToString();
            Assert.Equal(3, recipients.Count);
            Assert.Contains("Subject: Batch 7", message);
            Assert.Contains("text/html", message);
            Assert.Contains("filename=batch.pdf", message);
            // The attachment travels base64 encoded, so its encoded bytes appear in the DATA text.
            Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("PDF-CONTENT")), message);
            Assert.DoesNotContain("audit@example.com", message);
        }

        /// <summary>
        /// Message1 is multipart with a text part and a base64 attachment; Message2 is plain and is
        /// flagged as read below.
        /// </summary>
        private const string Message1 = "From: anna@example.com\r\nTo: scanner@example.com\r\nSubject: Invoice 1\r\nDate: Mon, 7 Dec 2026 10:00:00 +0000\r\n"
            + "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=b1\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nPlease file it.\r\n"
            + "--b1\r\nContent-Type: application/pdf\r\nContent-Disposition: attachment; filename=inv1.pdf\r\nContent-Transfer-Encoding: base64\r\n\r\nUERGLTE=\r\n--b1--\r\n";
        private const string Message2 = "From: bob@example.com\r\nTo: scanner@example.com\r\nSubject: Old\r\nDate: Mon, 7 Dec 2026 09:00:00 +0000\r\n\r\nAlready read.\r\n";

        [Fact]
        public void ImapDownloadsUnreadMessagesAndTheirAttachments()
        {
            var messages = new[] { Message1, Message2 };
            // flags[u - 1] holds the flags of UID u, matching the UIDs 1 and 2 used by SEARCH,
            // FETCH and STORE.
            var flags = new[] { "", "\\Seen" };
            var commands = new List<string>();
            var port = Serve((reader, stream) =>
            {
                Say(stream, "* OK [CAPABILITY IMAP4rev1] ready\r\n");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    commands.Add(line);
                    var parts = line.Split(' ');
                    var tag = parts[0];
                    // For UID commands the key takes the next word too, for example "UID FETCH",
                    // so the switch tells the UID forms apart.
                    var command = (parts[1] + (parts[1].ToUpper() == "UID" ? " " + parts[2] : "")).ToUpperInvariant();
                    switch (command)
                    {
                        case "CAPABILITY": Say(stream, "* CAPABILITY IMAP4rev1\r\n"); break;
                        // A LIST with empty reference and name asks for the hierarchy delimiter;
                        // any other LIST is answered with INBOX.
                        case "LIST": Say(stream, line.Contains("\"\" \"\"") ? "* LIST (\\Noselect) \"/\" \"\"\r\n" : "* LIST (\\HasNoChildren) \"/\" INBOX\r\n"); break;
                        // SELECT writes its own tagged OK, so continue skips the generic OK at the
                        // end of the loop.
                        case "SELECT": Say(stream, "* FLAGS (\\Seen \\Deleted)\r\n* 2 EXISTS\r\n* 0 RECENT\r\n* OK [UIDVALIDITY 1] ok\r\n* OK [UIDNEXT 3] ok\r\n" + tag + " OK [READ-WRITE] done\r\n"); continue;
                        case "UID SEARCH":
                            // UIDs 1 and 2 are listed, minus any flagged \Seen when the search
                            // asks for UNSEEN. With flags "" and "\Seen", the answer is " 1".
                            Say(stream, "* SEARCH" + string.Concat(Enumerable.Range(1, 2).Where(u => !line.ToUpper().Contains("UNSEEN") || !flags[u - 1].Contains("\\Seen")).Select(u => " " + u)) + "\r\n"); break;
                        case "UID FETCH":
                            var uid = int.Parse(parts[3]);
                            // The literal length counts characters, which equals bytes because the
                            // messages are ASCII.
                            Say(stream, "* " + uid + " FETCH (UID " + uid + " BODY[] {" + messages[uid - 1].Length + "}\r\n" + messages[uid - 1] + ")\r\n"); break;
                        case "UID STORE":
                            // The parenthesised flag list of the STORE line is appended to each
                            // UID named, so "+FLAGS (\Seen)" on UID 1 puts \Seen into flags[0].
                            foreach (var u in parts[3].Split(',')) { flags[int.Parse(u) - 1] += line.Substring(line.IndexOf('(')); }
                            break;
                        case "LOGOUT": Say(stream, "* BYE\r\n" + tag + " OK done\r\n"); return;
                    }
                    Say(stream, tag + " OK done\r\n");
                }
            });
            // what DownloadEmails does after the licence check, with the job's mail settings
            var imap = new IMAPClient("127.0.0.1:" + port, "scanner@example.com", "secret", (html, pdf) => { });
            var dest = Path.Combine(_dir, "mail", "message.txt");
            imap.DownloadMessages(dest, true, true, true, false, true, false, 0, "INBOX", "");

            // The LOGIN line carries the configured password, which shows the job's credentials
            // reached the server.
            Assert.Contains(commands, c => c.Contains("LOGIN") && c.Contains("secret"));
            // Saved messages take a four-digit counter after the destination name; attachments
            // also add their own file name.
            var text = File.ReadAllText(Path.Combine(_dir, "mail", "message_0001.txt"));
            Assert.StartsWith("From: anna@example.com", text);
            Assert.Contains("Subject: Invoice 1", text);
            Assert.Contains("Please file it.", text);
            Assert.Equal("PDF-1", File.ReadAllText(Path.Combine(_dir, "mail", "message_0001_inv1.pdf")));
            // the message read before is left alone; the one saved is marked read
            Assert.Equal(2, Directory.GetFiles(Path.Combine(_dir, "mail")).Length);
            Assert.Contains("\\Seen", flags[0]);
        }

        // ---- PDF/A and image properties ----

        [Fact]
        public void SingleFileExportAsPdfA()
        {
            var client = Client(string.Empty);
            var source = Path.Combine(_dir, "in.pdf");
            using (var pdf = new PdfSharp.Pdf.PdfDocument()) { pdf.AddPage(); pdf.AddPage(); pdf.Save(source); }
            var dest = Path.Combine(_dir, "archive.pdf");
            // The sources are a pipe-separated list that includes a missing file and repeats the
            // source. The call still succeeds, and the result holds 2 pages.
            Assert.Equal(string.Empty, client.ExportToSingleFile(source + "|" + Path.Combine(_dir, "missing.pdf") + "|" + source, dest, true));
            var bytes = Encoding.ASCII.GetString(File.ReadAllBytes(dest));
            // The XMP pdfaid part and an OutputIntents entry mark the output as PDF/A.
            Assert.Contains("<pdfaid:part>", bytes);
            Assert.Contains("/OutputIntents", bytes);
            Assert.Equal(2, PdfSharp.Pdf.IO.PdfReader.Open(dest, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount);
            Assert.True(File.Exists(source));
        }

        [Fact]
        public void IndexValuesBecomeTheFileProperties()
        {
            var client = Client(string.Empty);
            var jpeg = Path.Combine(_dir, "photo.jpg");
            // An 8×8 blank bitmap saved as JPEG serves as the target file.
            using (var bitmap = new System.Drawing.Bitmap(8, 8)) { bitmap.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg); }
            var names = new[] { "Title", "Customer", "Author" };
            var values = new[] { "Invoice 1001", "Smith", "Anna" };
            Assert.Equal(string.Empty, client.SetImageProperties(jpeg, ref names, ref values, "scanned"));
            var bytes = File.ReadAllBytes(jpeg);
            // The text is decoded as UTF-16 because the assertions expect the property values
            // stored in that encoding.
            var text = Encoding.Unicode.GetString(bytes);
            // Bytes 6 to 9 follow the SOI marker and the APP1 marker and length, where an Exif
            // segment carries its identifier.
            Assert.Equal("Exif", Encoding.ASCII.GetString(bytes, 6, 4));
            Assert.Contains("Invoice 1001", text);
            Assert.Contains("scanned", text);
            // Customer has no matching file property, so its value is not written.
            Assert.DoesNotContain("Smith", text);
            // The image still loads at its original width after the properties are added.
            using (var image = System.Drawing.Image.FromFile(jpeg)) { Assert.Equal(8, image.Width); }

            var pdf = Path.Combine(_dir, "doc.pdf");
            using (var doc = new PdfSharp.Pdf.PdfDocument()) { doc.AddPage(); doc.Save(pdf); }
            // For a PDF the same names map onto the document Info title and author.
            Assert.Equal(string.Empty, client.SetImageProperties(pdf, ref names, ref values, ""));
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal("Invoice 1001", doc.Info.Title);
                Assert.Equal("Anna", doc.Info.Author);
            }
            // A file type that takes no properties is refused with a message naming it.
            Assert.StartsWith("Properties can't be set on", client.SetImageProperties(Write("a.tif", "x"), ref names, ref values, ""));
        }

        // ---- custom DLL export and autofill by reflection ----

        private string LookupDll(string name = "Lookup")
        {
            // The name serves as both the namespace and the file name, so two libraries with
            // different class names can sit side by side.
            var dll = Path.Combine(_dir, name + ".dll");
            var source = "namespace " + name + " { public class Customers {"
                + " public void Upload(string path, string[] values) { System.IO.File.WriteAllText(path + \".sent\", string.Join(\"|\", values)); }"
                + " public void Notify(string path) { System.IO.File.WriteAllText(path + \".notified\", \"\"); }"
                + " public string[] Find(string a, string b, string c) { return new[] { \"ACME \" + a, b + c }; } } }";
            using (var compiler = CodeDomProvider.CreateProvider("CSharp"))
            {
                // CodeDom compiles the source to a file on disk, and any compile error fails the
                // test with its text.
                var result = compiler.CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = dll, GenerateInMemory = false }, source);
                Assert.False(result.Errors.HasErrors, string.Join("; ", result.Errors.Cast<CompilerError>().Select(e => e.ErrorText)));
            }
            return dll;
        }

        [Fact]
        public void CustomExportAndAutofillCallTheJobsLibrary()
        {
            var dll = LookupDll();
            // MATCH_SOURCE and MATCH_TABLE name the autofill library and its Class|Method.
            // SHAREPOINT_URL in the form dll|Class|Method names the custom export method.
            var client = Client("<AUTOFILL><MATCH_SOURCE>" + dll + "</MATCH_SOURCE><MATCH_TABLE>Lookup.Customers|Find</MATCH_TABLE></AUTOFILL>"
                + "<ADVANCED><SHAREPOINT_URL>" + dll + "|Lookup.Customers|Upload</SHAREPOINT_URL></ADVANCED>");
            var file = Write("out.pdf", "x");
            var values = new[] { "1001", "Smith" };
            // Upload gets the file path and the index values; it writes them joined by | beside
            // the file.
            Assert.Equal(string.Empty, client.CustomExport(file, ref values));
            Assert.Equal("1001|Smith", File.ReadAllText(file + ".sent"));
            // Find("7", "x", "y") returns the prefixed first argument and the other two joined, as
            // asserted.
            Assert.Equal(new[] { "ACME 7", "xy" }, client.CustomAutofill("7", "x", "y"));
            var other = LookupDll("Other");                             // the next job's library
            // Loading another job replaces the autofill library, and the next call goes to the
            // Other assembly.
            client.LoadSettings(Write("other.xml", "<SIMPLE_CONFIG><JALNONIX_JOB><AUTOFILL><MATCH_SOURCE>" + other + "</MATCH_SOURCE><MATCH_TABLE>Other.Customers|Find</MATCH_TABLE></AUTOFILL></JALNONIX_JOB></SIMPLE_CONFIG>"));
            Assert.Equal(new[] { "ACME 8", "xy" }, client.CustomAutofill("8", "x", "y"));

            // a method of one parameter gets only the file
            Assert.Equal(string.Empty, Client("<ADVANCED><SHAREPOINT_URL>" + dll + "|Lookup.Customers|Notify</SHAREPOINT_URL></ADVANCED>").CustomExport(file, ref values));
            Assert.True(File.Exists(file + ".notified"));
        }

        [Fact]
        public void CustomExportNamesWhatItCannotFind()
        {
            var dll = LookupDll();
            var values = new[] { "1" };
            var file = Write("out.pdf", "x");
            // A class missing from the library is reported by its full name.
            Assert.Equal("Class not found: Lookup.Nobody", Client("<ADVANCED><SHAREPOINT_URL>" + dll + "|Lookup.Nobody</SHAREPOINT_URL></ADVANCED>").CustomExport(file, ref values));
            Assert.Equal("Method not found: Lookup.Customers.Send", Client("<ADVANCED><SHAREPOINT_URL>" + dll + "|Lookup.Customers|Send</SHAREPOINT_URL></ADVANCED>").CustomExport(file, ref values));
            // A setting without a dll path is refused before any loading is tried.
            Assert.Equal("Export setting must contain a path to a dll file.", Client("<ADVANCED><SHAREPOINT_URL>http://127.0.0.1/x</SHAREPOINT_URL></ADVANCED>").CustomExport(file, ref values));
        }

        // ---- QuickBooks workflow batches ----

        [Fact]
        public void QuickBooksBatchBecomesAnInvoiceImport()
        {
            // Field 3 is a LineItem field; the other fields are plain document values.
            var client = Client("<INDEX><FIELD_LIST><FIELD><NUMBER>1</NUMBER><NAME>Invoice</NAME></FIELD><FIELD><NUMBER>2</NUMBER><NAME>Customer</NAME></FIELD>"
                + "<FIELD><NUMBER>3</NUMBER><NAME>Items</NAME><TYPE>LineItem</TYPE></FIELD><FIELD><NUMBER>4</NUMBER><NAME>Date</NAME></FIELD></FIELD_LIST></INDEX>");
            // The parameter Out defaults to "nowhere". The run below passes "out", and the files
            // land in _dir, so the lowercase name overrides it.
            var sqb = Write("qb.sqb", "<PROCEDURE><PARAMETER name=\"Out\">nowhere</PARAMETER><STEP action=\"WriteTable\" table=\"Documents\" file=\"%Out%/docs.csv\"/>"
                + "<STEP action=\"QuickBooksInvoices\" file=\"%Out%/inv.iif\" customer=\"Customer\" date=\"Date\" number=\"Invoice\"/></PROCEDURE>");
            client.WorkflowBeginBatch();
            // Line items are | cells and ~ rows, with a header row; one amount carries a currency
            // sign and a thousands separator.
            var doc1 = new[] { "1001", "Smith, Anna", "Qty|Description|Amount~2|Widget|20.00~1|Bolt|$1,000.50", "12/07/2026" };
            // doc2 has only two values, leaving Items and Date empty.
            var doc2 = new[] { "1002", "Jones" };
            client.WorkflowAddDocument(ref doc1);
            client.WorkflowAddDocument(ref doc2);
            Assert.Equal(2, client.WorkflowBatchCount());

            // the batch the client hands to the procedure, taken before the run that the licence refuses
            var tables = new List<HostDataTable>();
            // The private batch tables are read by reflection before the run, because
            // WorkflowRunBatch empties the batch even when it refuses.
            foreach (var name in new[] { "_qbDocuments", "_qbLineItems" })
            {
                tables.Add((HostDataTable)typeof(FileClient).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client));
            }
            Assert.Equal("Scripting procedures are not included in this license.", client.WorkflowRunBatch(sqb));
            Assert.Equal(0, client.WorkflowBatchCount());

            // what the runtime does after its licence checks
            var result = Procedure.Load(sqb).Run(new Dictionary<string, string> { { "out", _dir } }, tables);
            Assert.True(result.Succeeded, result.Error?.ToString());
            // The documents table gets a numbered key column; the LineItem field is not among its
            // columns, and doc2's missing Date is written empty.
            Assert.Equal(new[] { "JalnoNixDocumentKey,Invoice,Customer,Date", "1,1001,\"Smith, Anna\",12/07/2026", "2,1002,Jones," }, File.ReadAllLines(Path.Combine(_dir, "docs.csv")));
            var iif = File.ReadAllLines(Path.Combine(_dir, "inv.iif"));
            Assert.Equal("TRNS\tINVOICE\t12/07/2026\tAccounts Receivable\tSmith, Anna\t1020.50\t1001", iif[3]);
            // Each line item is an SPL line whose amount is negated, here -20.00 for two Widgets.
            Assert.Equal("SPL\tINVOICE\t12/07/2026\tSales\tSmith, Anna\t-20.00\t1001\tWidget\t2\t\t", iif[4]);
            // Skipping six lines passes the Bolt SPL line. doc2 has no items, so its TRNS total is
            // 0 and its date empty, and each transaction closes with ENDTRNS.
            Assert.Equal(new[] { "ENDTRNS", "TRNS\tINVOICE\t\tAccounts Receivable\tJones\t0\t1002", "ENDTRNS" }, iif.Skip(6).ToArray());

            // A procedure whose Format step has no attributes fails, and Run reports that without
            // throwing, here with no parameters at all.
            Assert.False(Procedure.Load(Write("bad.sqb", "<PROCEDURE><STEP action=\"Format\"/></PROCEDURE>")).Run(null, tables).Succeeded);
        }

        [Fact]
        public void LineItemHeadersAreToldAndNamed()
        {
            // A header with quantity, price and total columns counts as line items, and its names
            // map to Quantity, Rate and Amount.
            Assert.True(InvoiceCapture.LooksLikeLineItems(new[] { "Qty", "Description", "Unit Price", "Total" }));
            Assert.Equal(new List<string> { "Quantity", "Description", "Rate", "Amount" }, InvoiceCapture.ColumnNamesFor(new[] { "Qty", "Description", "Unit Price", "Total" }));
            // Neither a description alone nor a quantity alone with an unrelated column is enough.
            Assert.False(InvoiceCapture.LooksLikeLineItems(new[] { "Item", "Description" }));
            Assert.False(InvoiceCapture.LooksLikeLineItems(new[] { "Qty", "Colour" }));
        }

        // ---- archives in a hot folder ----

        private const string Zip = "UEsDBBQAAAAAAJtYjV1X7nGSBQAAAAUAAAAJAAAAc2NhbjEudHh0Zmlyc3RQSwMEFAAAAAAAm1iNXWkRH7YGAAAABgAAAA0AAABzdWIvc2NhbjIudHh0c2Vjb25kUEsBAhQDFAAAAAAAm1iNXVfucZIFAAAABQAAAAkAAAAAAAAAAAAAAIABAAAAAHNjYW4xLnR4dFBLAQIUAxQAAAAAAJtYjV1pER+2BgAAAAYAAAANAAAAAAAAAAAAAACAASwAAABzdWIvc2NhbjIudHh0UEsFBgAAAAACAAIAcgAAAF0AAAAAAA==";

        /// <summary>
        /// A broken archive doesn't stop the others; the first error comes back prefixed by its
        /// path. Unpacked archives are deleted, and broken ones are kept.
        /// </summary>
        [Fact]
        public void ArchivesAreUnpackedWhereTheyLie()
        {
            var client = Client(string.Empty);
            Directory.CreateDirectory(Path.Combine(_dir, "deep"));
            File.WriteAllBytes(Path.Combine(_dir, "batch.zip"), Convert.FromBase64String(Zip));
            File.WriteAllBytes(Path.Combine(_dir, "deep", "more.zip"), Convert.FromBase64String(Zip));
            Write("broken.zip", "not a zip");
            // With false only the top folder is searched, so the archive in deep stays packed.
            var error = client.ExtractZipFiles(_dir, false);
            Assert.StartsWith(Path.Combine(_dir, "broken.zip") + ": ", error);
            Assert.Equal("first", File.ReadAllText(Path.Combine(_dir, "scan1.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(_dir, "sub", "scan2.txt")));
            Assert.False(File.Exists(Path.Combine(_dir, "batch.zip")));
            Assert.True(File.Exists(Path.Combine(_dir, "broken.zip")));
            Assert.True(File.Exists(Path.Combine(_dir, "deep", "more.zip")));
            // With true, sub folders are searched as well, and deep's archive unpacks into deep.
            client.ExtractZipFiles(_dir, true);
            Assert.True(File.Exists(Path.Combine(_dir, "deep", "scan1.txt")));
        }

        // ---- handing a job to a running host ----

        [Fact]
        public void JobIsHandedToTheRunningHost()
        {
            var port = FreePort();
            // The handoff port is read from the current user's registry, so it is set before
            // JobHandoffStart and removed in the finally whether start succeeds or not.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\JalnoNix")) { key.SetValue("JobHandoffPort", port.ToString()); }
            var host = Client(string.Empty);
            try { Assert.True(host.JobHandoffStart()); }
            finally
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\JalnoNix")) { key.DeleteValue("JobHandoffPort", false); }
            }
            // The host owns the port with nothing waiting, so taking a job gives an empty string.
            Assert.True(host.JobHandoffClaimed);
            Assert.False(host.JobHandoffPending);
            Assert.Equal(string.Empty, host.JobHandoffTake(true));

            // Connects, sends one request line, then polls for up to 50 × 100 ms = 5 s until the
            // host shows it pending; the connection is returned open for the answers.
            Func<string, TcpClient> hand = request =>
            {
                var waiter = new TcpClient("127.0.0.1", port);
                Say(waiter.GetStream(), request + "\n");
                for (var i = 0; i < 50 && !host.JobHandoffPending; i++) { Thread.Sleep(100); }
                return waiter;
            };
            using (var waiter = hand("Job=/jobs/a.sqb|Folder=/in"))
            {
                var answers = new StreamReader(waiter.GetStream());
                // Take(true) accepts the waiting request and returns its text exactly as sent.
                Assert.Equal("Job=/jobs/a.sqb|Folder=/in", host.JobHandoffTake(true));
                // Each report is sent to the waiter as one line.
                Assert.True(host.JobHandoffReport(2));
                Assert.Equal("2", answers.ReadLine());
                Assert.True(host.JobHandoffReport(0));
                Assert.Equal("0", answers.ReadLine());
                // Reporting 0 ends the exchange: the host closes the connection, so the next read
                // returns null.
                Assert.Null(answers.ReadLine());
            }
            // With no waiter left, a report has nowhere to go and returns false.
            Assert.False(host.JobHandoffReport(1));

            using (var waiter = hand("Job=b.sqb"))
            {
                // the host is busy: the waiter is told so
                Assert.Equal(string.Empty, host.JobHandoffTake(false));
                Assert.Equal("BUSY", new StreamReader(waiter.GetStream()).ReadLine());
                Assert.False(host.JobHandoffPending);
            }
        }
    }
}

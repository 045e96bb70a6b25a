using System;
using System.IO;
using System.Windows.Forms;
using Simple.FileEditor.Client;

namespace FileEditorClientExample
{
    /// <summary>
    /// Does the main program's part for 006: creates the FileClient, activates it as the host does,
    /// loads a job file and runs the operation the arguments name, printing what it answers; or
    /// opens an AnnoViewer on a file in a window.
    ///
    ///   activate [hide]                   what activation and the licence settings answer
    ///   JOB get NAME [FIELD]              GetSetting
    ///   JOB set NAME VALUE [SAVEAS]       SetSetting, GetSetting, then SaveSettings (to SAVEAS or JOB)
    ///   JOB log LOGFILE [LEVEL]           LogFile and LogLevel, a DebugOut and an e-mail (not licensed) logged
    ///   JOB scan|ocr|barcodes|match ...   capture operations (Capture.cs)
    ///   JOB pages|split|merge|... FILE ... file, page, folder and image operations (FileOps.cs)
    ///   JOB xslt|report|datopt|upload|... export, database, web, e-mail, workflow and hand-off operations (Exports.cs)
    ///   JOB tags|rotatepage|matchzone|... tags, page analysis, zones and protected PDFs (PageAnalysis.cs)
    ///   JOB cleanup|redact|translate|procedures|editprocedure ...  clean-up, log connection strings, licensed calls (CleanUp.cs)
    ///   new                               FileClient.New()
    ///   view FILE [SECONDS] [PAGE] [ZOOM] AnnoViewer on FILE, shown for SECONDS (default 5) at PAGE and PageZoom ZOOM
    ///   print FILE                        AnnoViewer on FILE, PrintFile() to the default printer
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0) { Console.WriteLine("usage: activate [hide] | JOB get|set|log ... | new | view FILE [SECONDS] [PAGE] [ZOOM] | print FILE"); return 2; }
            if (args[0] == "view" || args[0] == "print")
            {
                return View(args[1], args.Length > 2 ? int.Parse(args[2]) : 5, args.Length > 3 ? int.Parse(args[3]) : 1,
                    args.Length > 4 ? double.Parse(args[4], System.Globalization.CultureInfo.InvariantCulture) : 0, args[0] == "print");
            }

            var client = new FileClient();
            var hide = args[0] != "activate" || (args.Length > 1 && args[1] == "hide");
            var activated = client.Activate(hide);
            Console.WriteLine("Activate(hide: " + hide + "): " + activated);
            Console.WriteLine("LICENSE_NAME: " + client.GetSetting("LICENSE_NAME") + ", ENABLE_TRIAL: " + client.GetSetting("ENABLE_TRIAL")
                + ", ENABLE_EMAIL: " + client.GetSetting("ENABLE_EMAIL") + ", ENABLE_OCR: " + client.GetSetting("ENABLE_OCR"));
            if (args[0] == "activate") { return 0; }

            if (!activated) { Console.WriteLine("not activated: the operations are refused"); return 1; }

            if (args[0] == "new") { client.New(); Console.WriteLine("New() returned"); return 0; }

            var job = Path.GetFullPath(args[0]);
            var error = client.LoadSettings(job);
            Console.WriteLine("LoadSettings(" + job + "): " + (error.Length == 0 ? "loaded" : error));
            if (error.Length > 0) { return 1; }

            switch (args.Length > 1 ? args[1] : "")
            {
                case "get":
                    Console.WriteLine(args[2] + " = " + client.GetSetting(args[2], args.Length > 3 ? int.Parse(args[3]) : 0));
                    return 0;
                case "set":
                    client.SetSetting(args[2], args[3]);
                    Console.WriteLine(args[2] + " = " + client.GetSetting(args[2]));
                    Console.WriteLine("SaveSettings: " + client.SaveSettings(args.Length > 4 ? Path.GetFullPath(args[4]) : job, false));
                    return 0;
                case "log":
                    client.LogLevel = args.Length > 3 ? int.Parse(args[3]) : 4;
                    client.LogFile = Path.GetFullPath(args[2]);
                    client.DebugOut("Example host: job " + client.ConfigFile + " loaded", 3);
                    var files = new[] { job };
                    client.EmailFiles(ref files, "someone@example.com", "Batch", "See attached", true);
                    Console.WriteLine("LogFile: " + client.LogFile);
                    if (File.Exists(client.LogFile)) { Console.Write(File.ReadAllText(client.LogFile)); }
                    return 0;
                case "scan": case "ocr": case "barcodes": case "match":
                    return Capture.Run(client, args); // capture operations: see Capture.cs
                case "pages": case "split": case "merge": case "insert": case "replace": case "delete": case "savepage": case "convert": case "export":
                case "formget": case "formset": case "print": case "list": case "copy": case "datasplit": case "rotate": case "crop": case "imprint": case "burn":
                    return FileOps.Run(client, args); // file and page operations: see FileOps.cs
                case "xslt": case "report": case "datopt": case "tablerows": case "fulltext": case "upload": case "download": case "sharepoint": case "email":
                case "fetchmail": case "pdfa": case "exif": case "customexport": case "autofill": case "workflow": case "handoff":
                    return Exports.Run(client, args); // export, database, web, e-mail, workflow and hand-off operations: see Exports.cs
                case "tags": case "autorotate": case "rotatepage": case "blank": case "pixels": case "boxline": case "zoneadjust": case "matchzone":
                case "passwordbox": case "pdfpassword": case "viewpdf":
                    return PageAnalysis.Run(client, args); // tags, page analysis, zones and protected PDFs: see PageAnalysis.cs
                case "cleanup": case "redact": case "translate": case "procedures": case "editprocedure":
                    return CleanUp.Run(client, args); // page clean-up, connection strings, translation and procedure windows: see CleanUp.cs
                default:
                    Console.WriteLine("unknown operation: " + string.Join(" ", args));
                    return 2;
            }
        }

        /// <summary>Shows an AnnoViewer on the file, as the host's form holds it, for some seconds.</summary>
        private static int View(string file, int seconds, int page, double zoom, bool print)
        {
            using (var form = new Form { Text = "AnnoViewer - " + Path.GetFileName(file), Width = 900, Height = 700 })
            {
                var viewer = new AnnoViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                var timer = new Timer { Interval = Math.Max(1, seconds) * 1000 };
                timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
                form.Shown += (s, e) =>
                {
                    viewer.Image = Path.GetFullPath(file);
                    viewer.PageNumber = page;
                    if (zoom > 0) { viewer.PageZoom = zoom; }
                    Console.WriteLine("AnnoViewer: " + file + ", " + viewer.PageCount + " page(s), page " + viewer.PageNumber + ", colour depth " + viewer.ColorDepth);
                    if (print) { viewer.PrintFile(); Console.WriteLine("PrintFile: sent to the default printer"); timer.Interval = 1000; }
                    timer.Start();
                };
                Application.Run(form);
            }
            return 0;
        }
    }
}

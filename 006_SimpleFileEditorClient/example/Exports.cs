using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Simple.FileEditor.Client;

namespace FileEditorClientExample
{
    /// <summary>
    /// The host's export operations, on a loaded job such as export/export-db-job.xml:
    ///
    ///   JOB xslt EXPORTJOB INDEX OUT [single]     RunExportJob (export/export-job.xml and its stylesheet), then the output
    ///   JOB report XSLT INDEX                     BuildTransformReport, then the report
    ///   JOB datopt DAT ROOT KEY PAGES NAME=VALUE..  CreateDatAndOpt on the pages numbered KEY.. in ROOT, then the .dat and .opt
    ///   JOB tablerows CONNECTION VALUE...         UsesTableDbExport and ExportTableRows (the job's Table fields into their tables)
    ///   JOB fulltext FILE TEXT                    UpdateText: the full text of the index record of FILE
    ///   JOB upload FILE URL NAME=VALUE...         WebUpload, then %HTTP_STATUS% and %SERVERRESPONSE%
    ///   JOB download URL DEST                     WebDownload
    ///   JOB sharepoint FILE URL                   SharePointConnect and SharePointUploadAndSetData
    ///   JOB email FILE ADDRESS | fetchmail DEST   EmailFiles by SMTP, DownloadEmails (both behind the e-mail licence)
    ///   JOB pdfa DEST FILE...                     ExportToSingleFile as PDF/A
    ///   JOB exif FILE NAME=VALUE...               SetImageProperties
    ///   JOB customexport FILE VALUE... | autofill K1 K2 K3   the job's DLL (SHAREPOINT_URL, AUTOFILL) by reflection
    ///   JOB workflow SQB VALUE...                 one document into a QuickBooks batch, then WorkflowRunBatch
    ///   JOB handoff SECONDS                       JobHandoffStart, then takes and reports the requests handed to it
    /// </summary>
    internal static class Exports
    {
        public static int Run(FileClient client, string[] args)
        {
            var rest = args.Skip(2).ToArray();
            string result;
            switch (args[1])
            {
                case "xslt":
                    result = client.RunExportJob(Path.GetFullPath(rest[0]), Path.GetFullPath(rest[1]), string.Empty, Path.GetFullPath(rest[2]), string.Empty, string.Empty, string.Empty, string.Empty,
                        rest.Length > 3 && rest[3] == "single", true, false);
                    return Show("RunExportJob", result, client);
                case "report":
                    result = client.BuildTransformReport(Path.GetFullPath(rest[0]), Path.GetFullPath(rest[1]), string.Empty, ",", 0);
                    return Show("BuildTransformReport", result, client);
                case "datopt":
                    var names = rest.Skip(4).Select(p => p.Split('=')[0]).ToArray();
                    var values = rest.Skip(4).Select(p => p.Contains('=') ? p.Substring(p.IndexOf('=') + 1) : string.Empty).ToArray();
                    client.CreateDatAndOpt(ref values, ref names, "VOL001", int.Parse(rest[2]), int.Parse(rest[3]), Path.GetFullPath(rest[0]), Path.GetFullPath(rest[1]));
                    Console.WriteLine("CreateDatAndOpt: " + (client.ErrorMessage.Length == 0 ? "written" : client.ErrorMessage));
                    Show(".dat", Path.GetFullPath(rest[0]), client);
                    return Show(".opt", Path.ChangeExtension(Path.GetFullPath(rest[0]), "opt"), client);
                case "tablerows":
                    var indexValues = rest.Skip(1).ToArray();
                    Console.WriteLine("UsesTableDbExport: " + client.UsesTableDbExport());
                    result = client.ExportTableRows(rest[0], ref indexValues, "batch-output.pdf", "B1", 10);
                    Console.WriteLine("ExportTableRows: " + (result.Length == 0 ? "written" : result));
                    return result.Length == 0 ? 0 : 1;
                case "fulltext":
                    Console.WriteLine("UpdateText: " + client.UpdateText(rest[0], rest[1]) + " record(s) updated");
                    return 0;
                case "upload":
                    var fieldNames = rest.Skip(2).Select(p => p.Split('=')[0]).ToArray();
                    var fieldValues = rest.Skip(2).Select(p => p.Contains('=') ? p.Substring(p.IndexOf('=') + 1) : string.Empty).ToArray();
                    result = client.WebUpload(Path.GetFullPath(rest[0]), rest[1], ref fieldNames, ref fieldValues);
                    Console.WriteLine("WebUpload: " + (result.Length == 0 ? "uploaded" : result) + "; %HTTP_STATUS% " + client.GetUploadValue("%HTTP_STATUS%")
                        + "; %SERVERRESPONSE% " + client.GetUploadValue("%SERVERRESPONSE%"));
                    return result.Length == 0 ? 0 : 1;
                case "download":
                    result = client.WebDownload(rest[0], Path.GetFullPath(rest[1]));
                    Console.WriteLine("WebDownload: " + (result.Length == 0 ? "saved " + Path.GetFullPath(rest[1]) : result));
                    return result.Length == 0 ? 0 : 1;
                case "sharepoint":
                    client.SharePointConnect(rest[1], false, string.Empty, false);
                    Console.WriteLine("SharePointUploadAndSetData: " + client.SharePointUploadAndSetData(Path.GetFullPath(rest[0]), rest[1], string.Empty));
                    return 0;
                case "email":
                    var files = new[] { Path.GetFullPath(rest[0]) };
                    client.LogLevel = 4; client.LogFile = Path.Combine(Path.GetTempPath(), "fileclient-email.log");
                    client.EmailFiles(ref files, rest[1], "Batch", "See attached", true);
                    return Show("EmailFiles (log)", client.LogFile, client);
                case "fetchmail":
                    client.LogLevel = 4; client.LogFile = Path.Combine(Path.GetTempPath(), "fileclient-email.log");
                    client.DownloadEmails(Path.GetFullPath(rest[0]));
                    return Show("DownloadEmails (log)", client.LogFile, client);
                case "pdfa":
                    result = client.ExportToSingleFile(string.Join("|", rest.Skip(1).Select(Path.GetFullPath)), Path.GetFullPath(rest[0]), true);
                    Console.WriteLine("ExportToSingleFile: " + (result.Length == 0 ? "exported " + Path.GetFullPath(rest[0]) : result));
                    return result.Length == 0 ? 0 : 1;
                case "exif":
                    var propNames = rest.Skip(1).Select(p => p.Split('=')[0]).ToArray();
                    var propValues = rest.Skip(1).Select(p => p.Contains('=') ? p.Substring(p.IndexOf('=') + 1) : string.Empty).ToArray();
                    result = client.SetImageProperties(Path.GetFullPath(rest[0]), ref propNames, ref propValues, "scanned");
                    Console.WriteLine("SetImageProperties: " + (result.Length == 0 ? "set" : result));
                    return result.Length == 0 ? 0 : 1;
                case "customexport":
                    var exportValues = rest.Skip(1).ToArray();
                    result = client.CustomExport(Path.GetFullPath(rest[0]), ref exportValues);
                    Console.WriteLine("CustomExport: " + (result.Length == 0 ? "done" : result));
                    return result.Length == 0 ? 0 : 1;
                case "autofill":
                    var found = client.CustomAutofill(rest[0], rest.Length > 1 ? rest[1] : string.Empty, rest.Length > 2 ? rest[2] : string.Empty);
                    Console.WriteLine("CustomAutofill: " + string.Join(" | ", found) + (client.ErrorMessage.Length > 0 ? "; ErrorMessage: " + client.ErrorMessage : string.Empty));
                    return 0;
                case "workflow":
                    var document = rest.Skip(1).ToArray();
                    client.WorkflowBeginBatch();
                    client.WorkflowAddDocument(ref document);
                    Console.WriteLine("WorkflowBatchCount: " + client.WorkflowBatchCount());
                    result = client.WorkflowRunBatch(Path.GetFullPath(rest[0]));
                    Console.WriteLine("WorkflowRunBatch: " + (result.Length == 0 ? "done" : result));
                    return result.Length == 0 ? 0 : 1;
                case "handoff":
                    Console.WriteLine("JobHandoffStart: " + client.JobHandoffStart() + " (claimed: " + client.JobHandoffClaimed + ")");
                    var until = DateTime.Now.AddSeconds(rest.Length > 0 ? int.Parse(rest[0]) : 30);
                    while (DateTime.Now < until)
                    {
                        if (client.JobHandoffPending)
                        {
                            var request = client.JobHandoffTake(true);
                            Console.WriteLine("JobHandoffTake: " + request);
                            Console.WriteLine("JobHandoffReport(0): " + client.JobHandoffReport(0));
                        }
                        Thread.Sleep(200);
                    }
                    return 0;
                default:
                    Console.WriteLine("unknown operation: " + string.Join(" ", args));
                    return 2;
            }
        }

        /// <summary>Prints what the operation answered, and the file it names when there is one.</summary>
        private static int Show(string what, string file, FileClient client)
        {
            Console.WriteLine(what + ": " + (string.IsNullOrEmpty(file) ? "(nothing) ErrorMessage: " + client.ErrorMessage : file));
            if (!string.IsNullOrEmpty(file) && File.Exists(file)) { Console.WriteLine(File.ReadAllText(file)); }
            return string.IsNullOrEmpty(file) ? 1 : 0;
        }
    }
}

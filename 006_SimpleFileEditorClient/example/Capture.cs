using System;
using System.Diagnostics;
using System.IO;
using Simple.FileEditor.Client;

namespace FileEditorClientExample
{
    /// <summary>
    /// The host's capture operations (scanning, OCR, barcodes and the field matching rules), on a
    /// loaded job such as capture-job.xml:
    ///
    ///   JOB scan FILE                     ScanFile through ScanProcess.exe, waiting for ScanDone
    ///   JOB ocr IN OUT                    RunOcr through ABBYY\OCRFineReader.exe, then the text it left
    ///   JOB barcodes FILE                 ReadBarcodes on every page, then each field's GetBarcode
    ///   JOB match TEXT                    each field's SearchTemplate and SearchDict, IsAnyDate and FormatDate
    /// </summary>
    internal static class Capture
    {
        public static int Run(FileClient client, string[] args)
        {
            switch (args[1])
            {
                case "scan":
                    var file = Path.GetFullPath(args[2]);
                    client.ScanFile(file);
                    var clock = Stopwatch.StartNew();
                    while (!client.ScanDone() && clock.Elapsed.TotalSeconds < 60) { System.Threading.Thread.Sleep(200); }
                    Console.WriteLine();
                    Console.WriteLine("ScanDone after " + clock.Elapsed.TotalSeconds.ToString("0.0") + " s; " + file + (File.Exists(file) ? " scanned" : " not scanned")
                        + "; ErrorMessage: " + client.ErrorMessage);
                    return 0;
                case "ocr":
                    var output = Path.GetFullPath(args[3]);
                    var done = client.RunOcr(Path.GetFullPath(args[2]), output, true, false, false, 30000, false, true, false);
                    client.StopOCR();
                    var text = Path.ChangeExtension(output, ".txt");
                    Console.WriteLine("RunOcr: " + done + "; " + output + (File.Exists(output) ? " written" : " not written") + "; text: "
                        + (File.Exists(text) ? "\"" + File.ReadAllText(text).Trim() + "\"" : "none"));
                    return 0;
                case "barcodes":
                    Console.WriteLine("ReadBarcodes: " + client.ReadBarcodes(Path.GetFullPath(args[2]), "Unknown or all", false, 0));
                    for (var i = 0; i < Fields(client); i++) { Console.WriteLine("  field " + (i + 1) + " GetBarcode: " + client.GetBarcode(i)); }
                    return 0;
                case "match":
                    for (var i = 0; i < Fields(client); i++)
                    {
                        var found = client.SearchTemplate(args[2], i);
                        Console.WriteLine("  field " + (i + 1) + " SearchTemplate: \"" + found + "\", SearchDict: \"" + client.SearchDict(found.Length > 0 ? found : args[2], i) + "\"");
                    }
                    Console.WriteLine("IsAnyDate: \"" + client.IsAnyDate(args[2]) + "\", FormatDate(yyyy-mm-dd): \"" + client.FormatDate(args[2], "yyyy-mm-dd") + "\"");
                    return 0;
            }
            return 2;
        }

        private static int Fields(FileClient client)
        {
            var job = new System.Xml.XmlDocument();
            job.Load(client.ConfigFile);
            return job.SelectNodes("//INDEX/FIELD_LIST/FIELD").Count;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using Simple.FileEditor.Client;

namespace FileEditorClientExample
{
    /// <summary>
    /// The host's file, page, folder and image operations (JOB loaded first; pages from 1):
    ///   pages FILE | split FILE DEST | merge DEST FILE... | insert SRC DEST BEFORE | replace SRC DEST PAGE
    ///   delete FILE PAGE... | savepage SRC DEST PAGE | convert SRC DEST | export DEST FILE...
    ///   formget PDF FIELD | formset PDF FIELD VALUE | print FILE | list FOLDER [MASK]
    ///   copy SOURCEFOLDER DESTFOLDER [move] [split] | datasplit PDF DEST ROOTPATH
    ///   rotate FILE ANGLE [even|odd] | crop SRC DEST X Y W H PAGE | imprint FILE TEXT [START END] | burn FILE
    /// </summary>
    internal static class FileOps
    {
        public static int Run(FileClient client, string[] args)
        {
            // A call that throws reaches the host as a COM error, which it shows before it goes on.
            try { return RunOperation(client, args); }
            catch (Exception ex) { Console.WriteLine(args[1] + ": error 0x" + ex.HResult.ToString("X8") + ": " + ex.Message); return 1; }
        }

        private static int RunOperation(FileClient client, string[] args)
        {
            var a = args.Skip(2).Select(x => (x.Contains("/") || x.Contains(".")) && x.IndexOfAny(new[] { '*', '?' }) < 0 ? Path.GetFullPath(x) : x).ToArray();
            Func<int, string[]> rest = from => a.Skip(from).ToArray();
            bool ok;
            switch (args[1])
            {
                case "pages":
                    Console.WriteLine(a[0] + ": " + client.GetPageCount(a[0]) + " page(s), colour depth " + client.GetColorDepth(a[0]));
                    return 0;
                case "split": Show(client.SplitFile(a[0], a[1])); return 0;
                case "merge": var files = rest(1); ok = client.MergeFile(ref files, a[0], false); break;
                case "insert": ok = client.InsertPages(a[0], a[1], int.Parse(a[2])); break;
                case "replace": ok = client.ReplacePage(a[0], a[1], int.Parse(a[2]), true); break;
                case "delete": ok = client.DeletePages(a[0], rest(1).Select(int.Parse).ToArray()); break;
                case "savepage":
                    var page = int.Parse(a[2]);
                    ok = a[1].EndsWith(".tif") ? client.SaveTiffPage(a[0], a[1], page) : a[1].EndsWith(".pdf") ? client.SavePDFPage(a[0], a[1], page) : client.SaveImageAs(a[0], a[1], page);
                    break;
                case "convert": ok = client.ConvertTiffFile(a[0], a[1]); break;
                case "export": var sources = rest(1); ok = client.ExportSelectedFiles(ref sources, a[0], true, false); break;
                case "formget": Console.WriteLine(a[1] + " = " + client.GetPDFFormField(a[0], a[1])); return 0;
                case "formset":
                    string[] names = { a[1] }, values = { a[2] };
                    Console.WriteLine("SetPDFFormField: '" + client.SetPDFFormField(a[0], ref names, ref values) + "', " + a[1] + " = " + client.GetPDFFormField(a[0], a[1]));
                    return 0;
                case "print": client.PrintPDF(a[0]); Console.WriteLine("printed " + a[0]); return 0;
                case "list": Show(client.GetFileList(a[0], a.Length > 1 ? a[1] : "*")); return 0;
                case "copy":
                    // The host puts its stop file into the destination and waits until the batch removes it.
                    Directory.CreateDirectory(a[1]);
                    var job = new System.Xml.XmlDocument();
                    job.Load(Path.GetFullPath(args[0]));
                    var name = job.SelectSingleNode("//STOP_FILE")?.InnerText;
                    var stop = Path.Combine(a[1], string.IsNullOrWhiteSpace(name) ? "STOPFILE.txt" : name); // the job's stop file (or the default)
                    File.WriteAllText(stop, "");
                    client.CopyToFolder(a[1], rest(2).Contains("move"), a[0], true, rest(2).Contains("split"));
                    for (int i = 0; i < 600 && File.Exists(stop); i++) { Thread.Sleep(100); }
                    Show(Directory.GetFiles(a[1]).OrderBy(f => f).ToArray());
                    return 0;
                case "datasplit": Console.WriteLine("SplitDataFile: " + client.SplitDataFile(a[0], a[1], args[4]) + " " + client.ErrorMessage); return 0;
                case "rotate":
                    client.RotateEvenOdd(a[0], a.Length < 3 || a[2] == "even", a.Length < 3 || a[2] == "odd", int.Parse(a[1]));
                    ok = true;
                    break;
                case "crop":
                    client.CropImage(a[0], a[1], int.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]), int.Parse(a[5]), int.Parse(a[6]), false);
                    ok = File.Exists(a[1]);
                    break;
                case "imprint":
                    client.ImprintImage(a[0], a.Length > 2 ? int.Parse(a[2]) : 1, a.Length > 3 ? int.Parse(a[3]) : 0, args[3]);
                    ok = true;
                    break;
                case "burn": client.BurnAnnotations(a[0], true); ok = true; break;
                default: return 2;
            }
            Console.WriteLine(args[1] + ": " + ok + (ok ? "" : " " + client.ErrorMessage));
            var result = a[args[1] == "merge" || args[1] == "export" ? 0 : args[1] == "savepage" || args[1] == "convert" || args[1] == "insert" || args[1] == "replace" || args[1] == "crop" ? 1 : 0];
            if (File.Exists(result)) { Console.WriteLine(result + ": " + client.GetPageCount(result) + " page(s)"); }
            return ok ? 0 : 1;
        }

        private static void Show(string[] files)
        {
            Console.WriteLine((files == null ? "(none)" : files.Length + " file(s)"));
            foreach (var f in files ?? new string[0]) { Console.WriteLine("  " + f); }
        }
    }
}

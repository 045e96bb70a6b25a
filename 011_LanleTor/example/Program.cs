// Example caller of 011's helpers (nothing in the repository uses the library): sets the shared
// log file, asks with the question box whether to move the files, then polls a hot folder under
// the wait window and names each new file by the template (moved to the output folder, or only
// logged when the answer is No).
// Arguments: [hot folder] [output folder] [template] [seconds to poll] [mask;mask...]
// A question nobody answers takes its default button (Yes) after 15 seconds, so the example also
// runs under a display nobody watches.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LanleTor;

namespace LanleTorExample
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string sHot = Path.GetFullPath(Arg(args, 0, "hot"));
            string sOut = Path.GetFullPath(Arg(args, 1, Path.Combine(sHot, "..", "named")));
            string sTemplate = Arg(args, 2, "%date%_%original%_%count%.%ext%");
            int iSeconds = int.Parse(Arg(args, 3, "10"));
            string[] sMasks = Arg(args, 4, "*").Split(';');
            Directory.CreateDirectory(sHot);
            Directory.CreateDirectory(sOut);

            CLogEx Log = CGlobalObjects.Log;
            Log.LogFile = new CIO.CFile(Path.Combine(sOut, "LanleTorExample.log"));
            Log.AddHeader("Hot folder: " + sHot + " (" + string.Join(";", sMasks) + "), template: " + sTemplate);

            CFileNaming Naming = new CFileNaming();
            foreach (CNameElement Element in new[] { CElementConst.ORIG_NAME, CElementConst.EXT, CElementConst.DATE,
                                                      CElementConst.TIME, CElementConst.COUNT, CElementConst.RANDOM })
                Naming.AddElement(Element);
            Console.WriteLine(Naming.GetHelp());
            Console.WriteLine("Sample name: " + Naming.ParseSample(sTemplate));

            System.Windows.Forms.Timer Answer = new System.Windows.Forms.Timer { Interval = 15000 };
            Answer.Tick += (s, e) =>
            {
                Answer.Stop();
                Form[] Open = new Form[Application.OpenForms.Count];
                ((System.Collections.ICollection)Application.OpenForms).CopyTo(Open, 0);
                foreach (Form f in Open) if (f.Modal) f.AcceptButton?.PerformClick();
            };
            Answer.Start();
            DialogResult Result = new CQuestionBox(false).Show("Move the new files of \"" + sHot + "\" to \"" + sOut +
                "\" named by \"" + sTemplate + "\"?\nNo: only log the names. Cancel: quit.");
            Answer.Stop();
            Log.Write("Answer: " + Result);
            if (Result == DialogResult.Cancel)
            {
                Log.Close();
                return 1;
            }

            CHotFolder Hot = sMasks.Length > 1 ? new CHotFolder(sHot, sMasks, "example") : new CHotFolder(sHot, sMasks[0], "example");
            Hot.FileSortType = E_FileSort.Name;
            CWaitWindow.ShowWindow("Polling " + sHot);
            int iCount = 0;
            for (DateTime End = DateTime.Now.AddSeconds(iSeconds); DateTime.Now < End; Thread.Sleep(1000))
            {
                CIO.CFiles Files = sMasks.Length > 1 ? Hot.GetNewFilesWithMultiMask() : Hot.GetNewFiles();
                for (int i = 0; i < Files.Count; i++)
                {
                    CIO.CFile File = Files[i];
                    File.WaitWhileLocked(10);
                    CElementConst.ORIG_NAME.Value = File.NameWithoutExtension;
                    CElementConst.EXT.Value = File.Extension.TrimStart('.');
                    CElementConst.COUNT.Value = (++iCount).ToString();
                    string sName = Naming.Parse(sTemplate);
                    CWaitWindow.Description = File.Name + " -> " + sName;
                    Log.Write(File.FullPath + " -> " + sName);
                    Console.WriteLine(File.Name + " -> " + sName);
                    if (Result == DialogResult.Yes)
                        File.MoveTo(Path.Combine(sOut, sName));
                }
            }
            CWaitWindow.Close();
            Console.WriteLine(iCount + " file(s) named; log: " + Log.LogFile.FullPath);
            Log.Close();
            return 0;
        }

        private static string Arg(string[] args, int i, string sDefault)
        {
            return args.Length > i && args[i] != "" ? args[i] : sDefault;
        }
    }
}

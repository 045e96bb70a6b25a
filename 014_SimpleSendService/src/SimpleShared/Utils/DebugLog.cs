// The product's debug log of the send service (missing from the repository): lines gathered during a
// run and appended to the file the settings name (SendDebugLog) when saved.
using System;
using System.Collections.Generic;
using System.IO;
using Simple.FileFunctions;

namespace SimpleShared.Utils
{
    public static class DebugLog
    {
        private static readonly object ms_Sync = new object();
        // each project's thread gathers its own lines for the file it names
        [ThreadStatic] private static List<string> ms_Lines;
        [ThreadStatic] private static string ms_sFileName;

        public static string FileName { get { return ms_sFileName ?? string.Empty; } set { ms_sFileName = value; } }

        public static void ResetLog()
        {
            lock (ms_Sync) ms_Lines = new List<string>();
        }

        public static void AddToLog(string sText, DiagLevel level)
        {
            if (ms_Lines == null) ResetLog();
            lock (ms_Sync) ms_Lines.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} {2}", DateTime.Now, level, sText));
        }

        public static void SaveLog()
        {
            lock (ms_Sync)
            {
                if (string.IsNullOrEmpty(FileName) || ms_Lines == null || ms_Lines.Count == 0) return;
                string sFolder = Path.GetDirectoryName(Path.GetFullPath(FileName));
                Directory.CreateDirectory(sFolder);
                File.AppendAllLines(FileName, ms_Lines);
                ms_Lines = new List<string>();
            }
        }
    }
}

// The product's project log (missing from the repository): the text a project run gathers, saved to
// the project's log file; the errors among it are reported to the debug log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleSend.Utils;
using SimpleShared.Utils;

namespace SimpleSend.BLL
{
    public static class SimpleSendLog
    {
        private static readonly object ms_Sync = new object();
        // each project's thread gathers its own text for its own log file
        [ThreadStatic] private static StringBuilder ms_Text;
        [ThreadStatic] private static List<string> ms_Errors;
        [ThreadStatic] private static string ms_sLogFile;
        [ThreadStatic] private static bool ms_bOverwrite;
        [ThreadStatic] private static string ms_sProject;

        public static void ResetLog()
        {
            lock (ms_Sync)
            {
                ms_Text = new StringBuilder();
                ms_Errors = new List<string>();
            }
        }

        public static void SetOptionFromProject(CProject project)
        {
            ms_sLogFile = StringHelper.ReplaceStrings(StringHelper.ReplaceJalnoNixFolders(project.Options.LogFile));
            ms_bOverwrite = project.Options.OverwriteLog;
            ms_sProject = project.FileName;
            Add(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}\r\n", DateTime.Now, project.FileName));
        }

        public static void AddComponentInfo(string sText) { Add(sText); }
        public static void AddLogMoveAndRemove(string sText) { Add(sText); }
        public static void AddLogSuccess(string sText) { Add(sText); }
        public static void AddLogSync(string sText) { Add(sText); }

        public static void AddLogError(string sText)
        {
            Add(sText);
            lock (ms_Sync) ms_Errors.Add(sText.Trim());
        }

        /// <summary>The text gathered so far.</summary>
        public static string Text { get { lock (ms_Sync) return ms_Text?.ToString() ?? string.Empty; } }

        /// <summary>Writes the text to the project's log file (replaced or appended, as the project says).</summary>
        public static void SaveLog()
        {
            if (string.IsNullOrEmpty(ms_sLogFile)) return;
            string sFolder = Path.GetDirectoryName(Path.GetFullPath(ms_sLogFile));
            Directory.CreateDirectory(sFolder);
            lock (ms_Sync)
            {
                if (ms_bOverwrite) File.WriteAllText(ms_sLogFile, ms_Text.ToString());
                else File.AppendAllText(ms_sLogFile, ms_Text.ToString());
            }
        }

        /// <summary>Reports the run's errors to the debug log.</summary>
        public static void ReportLog()
        {
            lock (ms_Sync)
            {
                if (ms_Errors == null || ms_Errors.Count == 0) return;
                DebugLog.AddToLog(string.Format("Project {0} ended with transfer errors: {1}", ms_sProject,
                    string.Join(" ", ms_Errors)), Simple.FileFunctions.DiagLevel.Error);
            }
        }

        private static void Add(string sText)
        {
            if (ms_Text == null) ResetLog();
            lock (ms_Sync) ms_Text.Append(sText.Replace("\r\n", "\n").Replace("\n", Environment.NewLine));
        }
    }
}

using System;
using System.IO;

namespace Simple.FileFunctions
{
    /// <summary>
    /// Where a job's own logs go, and the names of today's files there: the service writes them,
    /// the configuration program follows them.
    /// </summary>
    public static class JobLogFolder
    {
        /// <summary>
        /// The folder "Logs/&lt;job name&gt;" beside the job file. Null when no job file is named.
        /// </summary>
        public static string Resolve(string jobFile)
        {
            if (string.IsNullOrWhiteSpace(jobFile)) return null;
            string folder = Path.GetDirectoryName(Path.GetFullPath(jobFile));
            string name = Path.GetFileNameWithoutExtension(jobFile);
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(name)) return null;
            return Path.Combine(folder, "Logs", name);
        }

        /// <summary>The mask of every log file written today, whatever its prefix (e.g. Process_2024-05-01.txt).</summary>
        public static string TodaysPattern()
        {
            return "*_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
        }
    }
}

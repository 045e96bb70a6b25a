using System;
using System.IO;
using System.Linq;

namespace JalnoNixServiceConfig {
    /// <summary>
    /// Resolves a catalogue entry to the per-job *.sic file that carries
    /// that job's log index.
    /// </summary>
    /// <remarks>
    /// An entry's log folder can hold any number of job index files.
    /// <see cref="CurrentJob"/> picks the one named by the <c>LastJob</c>
    /// value under the entry's key in the service registry key. If that
    /// value is missing or names a job that is not in the folder, the
    /// first *.sic file by name is used instead.
    /// </remarks>
    internal static class ServiceJobLog {
        private const string ServiceKey = "SYSTEM\\CurrentControlSet\\Services\\JalnoNixService";

        /// <summary>
        /// Every job index file under an entry path: the entry itself when
        /// it is a file, or each *.sic file of its folder (sorted by name).
        /// Empty when nothing is found.
        /// </summary>
        public static string[] JobsFor(string entryPath) {
            // Null or blank input gives an empty array, never null.
            if (string.IsNullOrWhiteSpace(entryPath)) { return new string[0]; }
            try {
                // A file path is its own single job; its extension is not checked.
                if (File.Exists(entryPath)) { return new[] { entryPath }; }
                if (Directory.Exists(entryPath)) {
                    // Sorting makes jobs[0] stable, which the fallback in CurrentJob relies on.
                    return Directory.GetFiles(entryPath, "*.sic", SearchOption.TopDirectoryOnly)
                        .OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToArray();
                }
            } catch (Exception) { }
            // Access errors also end here, so callers see an empty list.
            return new string[0];
        }

        /// <summary>
        /// The single most relevant job file for an entry — the job the
        /// service last started.
        /// </summary>
        public static string CurrentJob(string entryPath) {
            string[] jobs = JobsFor(entryPath);
            if (jobs.Length == 0) { return null; }
            // A single job skips the registry lookup.
            if (jobs.Length == 1) { return jobs[0]; }

            // The service remembers the last job it started under this entry.
            string last = LastJobStarted(entryPath);
            if (!string.IsNullOrEmpty(last)) {
                // Matching by file name alone lets LastJob hold a bare name or a full path.
                // Example: folder holding a.sic and b.sic, LastJob "b.sic" gives the folder's
                // b.sic; LastJob unset gives a.sic.
                string lastName = SafeFileName(last);
                foreach (string job in jobs) {
                    if (string.Equals(SafeFileName(job), lastName, StringComparison.OrdinalIgnoreCase)) { return job; }
                }
                // A LastJob outside the folder is still used if that file exists.
                if (File.Exists(last)) { return last; }
            }

            // Fall back to the first job file (JobsFor sorts by name).
            return jobs[0];
        }

        /// <summary>
        /// The per-job log folder for an entry — the folder of its CURRENT
        /// job. Null when no job file exists.
        /// </summary>
        public static string FolderFor(string entryPath) {
            string job = CurrentJob(entryPath);
            if (string.IsNullOrEmpty(job)) { return null; }
            // A resolve failure is reported as null, the same as a missing job.
            try { return Simple.FileFunctions.JobLogFolder.Resolve(job); } catch (Exception) { return null; }
        }

        /// <summary>
        /// The worker's last-started job file name for an entry
        /// (<c>LastJob</c> in the service registry key). Null when unset.
        /// </summary>
        private static string LastJobStarted(string entryPath) {
            try {
                // The subkey is the entry's name without extension, e.g. C:\Logs\Q and D:\x\Q.sic
                // both map to "Q".
                string id = SafeFileNameNoExt(entryPath);
                if (string.IsNullOrEmpty(id)) { return null; }
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ServiceKey + "\\" + id)) {
                    if (key == null) { return null; }
                    // A non-string value such as a DWORD comes back null through the as cast.
                    return key.GetValue("LastJob", string.Empty) as string;
                }
            } catch (Exception) { return null; }
        }

        private static string SafeFileName(string path) {
            try { return Path.GetFileName(path) ?? string.Empty; } catch (Exception) { return string.Empty; }
        }
        private static string SafeFileNameNoExt(string path) {
            try { return Path.GetFileNameWithoutExtension(path) ?? string.Empty; } catch (Exception) { return string.Empty; }
        }
    }
}

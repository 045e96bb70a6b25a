using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Simple.FileFunctions
{
    /// <summary>
    /// Folder helpers: temp and app-data folders, file listing by several masks and the
    /// %TOKEN% folder names job and settings files carry.
    /// </summary>
    public static partial class Folders
    {
        /// <summary>
        /// A folder under the user's temp path, created when missing.
        /// </summary>
        public static string TempFolderPath(string subFolder = "")
        {
            string path = string.IsNullOrEmpty(subFolder) ? Path.GetTempPath() : Path.Combine(Path.GetTempPath(), subFolder);
            CreateAnyFolder(path);
            return path;
        }

        /// <summary>
        /// Creates the folder and its parents when missing. False when it cannot be made.
        /// </summary>
        public static bool CreateAnyFolder(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path)) return false;
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A folder of the application's own under the user's, else the machine's, else the
        /// temp path's app-data, whichever can be written first. Created when missing.
        /// </summary>
        public static string GetWritableAppDataPath(string subFolder)
        {
            foreach (var root in new[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                         Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                         Path.GetTempPath() })
            {
                if (string.IsNullOrEmpty(root)) continue;
                string path = Path.Combine(root, subFolder ?? string.Empty);
                try
                {
                    Directory.CreateDirectory(path);
                    string probe = Path.Combine(path, Path.GetRandomFileName());
                    File.WriteAllText(probe, string.Empty);
                    File.Delete(probe);
                    return path;
                }
                catch (Exception)
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The files of a folder that match any of the masks (e.g. "*.tif", "*.pdf"), each once.
        /// A path that names a file lists that file when it matches. Empty when the folder is missing.
        /// </summary>
        public static IEnumerable<string> GetFiles(string path, string[] masks, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var found = new List<string>();
            if (string.IsNullOrEmpty(path)) return found;
            string folder = path;
            string only = null;
            if (!Directory.Exists(path))
            {
                if (!File.Exists(path)) return found;
                folder = Path.GetDirectoryName(path);
                only = Path.GetFileName(path);
            }
            if (masks == null || masks.Length == 0) masks = new[] { "*" };
            foreach (string mask in masks)
            {
                string m = mask.Trim();
                if (m.Length == 0) continue;
                if (!m.Contains("*") && !m.Contains("?") && !m.Contains(".")) m = "*." + m;
                string[] files = only == null ? Directory.GetFiles(folder, m, searchOption)
                                              : Directory.GetFiles(folder, only, SearchOption.TopDirectoryOnly).Where(f => MatchesMask(only, m)).ToArray();
                foreach (string f in files)
                    if (!found.Contains(f, StringComparer.OrdinalIgnoreCase)) found.Add(f);
            }
            return found;
        }

        private static bool MatchesMask(string fileName, string mask)
        {
            string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(fileName, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Replaces %CONFIGFILEFOLDER% with the folder of the given settings/job file, %NAME% of an
        /// Environment.SpecialFolder (e.g. %CommonApplicationData%) with that folder, and any other
        /// %NAME% set in the environment with its value. Unknown tokens stay.
        /// </summary>
        public static string ReplaceDefaultSpecialFolders(this string text, string configFile = "")
        {
            if (string.IsNullOrEmpty(text) || !text.Contains("%")) return text;
            return System.Text.RegularExpressions.Regex.Replace(text, "%([A-Za-z_][A-Za-z0-9_]*)%", m =>
            {
                string name = m.Groups[1].Value;
                if (name.Equals("CONFIGFILEFOLDER", StringComparison.OrdinalIgnoreCase))
                    return string.IsNullOrEmpty(configFile) ? m.Value : Path.GetDirectoryName(configFile) ?? m.Value;
                if (Enum.TryParse(name, true, out Environment.SpecialFolder special) && !int.TryParse(name, out _))
                {
                    string folder = Environment.GetFolderPath(special);
                    if (!string.IsNullOrEmpty(folder)) return folder;
                }
                return Environment.GetEnvironmentVariable(name) ?? m.Value;
            });
        }
    }
}

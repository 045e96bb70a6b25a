using System;
using System.IO;

namespace Simple.FileFunctions
{
    /// <summary>
    /// What this installation offers: an ISIS scanner driver, and whether the program was
    /// installed for the current user only.
    /// </summary>
    public static class InstallCapabilities
    {
        /// <summary>True when the ISIS driver folder (pixtran, under the Windows folder) is there.</summary>
        public static bool IsisInstalled
        {
            get
            {
                try
                {
                    string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                    return !string.IsNullOrEmpty(windows) && Directory.Exists(Path.Combine(windows, "pixtran"));
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>True when the program runs from a folder inside the user's profile.</summary>
        public static bool IsPerUserInstall
        {
            get
            {
                try
                {
                    string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                    return !string.IsNullOrEmpty(profile) && baseDir.StartsWith(profile.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}

// The product's path helpers of the send service (missing from the repository).
using System;
using System.Text.RegularExpressions;
using RegSettings = BarcodeConfigurator.RegSettings;

namespace SimpleSend.Utils
{
    public static class StringHelper
    {
        /// <summary>Puts JalnoNix's folders (from its settings) for %INPUT%, %OUTPUT%, %LOG%, %BACKUP%, %TEMP%, %CONFIG%.</summary>
        public static string ReplaceJalnoNixFolders(string sText)
        {
            if (string.IsNullOrEmpty(sText)) return sText ?? string.Empty;
            return Regex.Replace(sText, "%(INPUT|OUTPUT|LOG|BACKUP|TEMP|CONFIG)%", m =>
            {
                switch (m.Groups[1].Value.ToUpperInvariant())
                {
                    case "INPUT": return RegSettings.Instance.DefaultInputFolder;
                    case "OUTPUT": return RegSettings.Instance.DefaultOutputFolder;
                    case "LOG": return RegSettings.Instance.DefaultLogFolder;
                    case "BACKUP": return RegSettings.Instance.DefaultBackupFolder;
                    case "TEMP": return RegSettings.Instance.DefaultTempFolder;
                    default: return RegSettings.Instance.DefaultConfigFolder;
                }
            }, RegexOptions.IgnoreCase);
        }

        /// <summary>Puts today's date for %DATE% (yyyy-MM-dd) and the time for %TIME% (HH-mm-ss).</summary>
        public static string ReplaceStrings(string sText)
        {
            if (string.IsNullOrEmpty(sText)) return sText ?? string.Empty;
            DateTime now = DateTime.Now;
            sText = Regex.Replace(sText, "%DATE%", now.ToString("yyyy-MM-dd"), RegexOptions.IgnoreCase);
            return Regex.Replace(sText, "%TIME%", now.ToString("HH-mm-ss"), RegexOptions.IgnoreCase);
        }
    }
}

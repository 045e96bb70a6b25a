// Members of the shared helpers that 006 (the file editor client) calls and the other parts don't.
using System;
using System.IO;
using System.Text;

namespace Simple.FileFunctions
{
    public static partial class Strings
    {
        /// <summary>The message of the exception and of each inner exception, joined by the separator.</summary>
        public static string ExMessage(Exception ex, string separator)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (sb.Length > 0) sb.Append(separator);
                sb.Append(e.Message);
            }
            return sb.ToString();
        }

        /// <summary>Appends the value, in double quotes when asked, and then the delimiter.</summary>
        public static void AppendDelimiter(string value, string delimiter, bool quotes, StringBuilder sb)
        {
            if (quotes) sb.Append('"').Append(value).Append('"');
            else sb.Append(value);
            sb.Append(delimiter);
        }

        /// <summary>True when the text can name a file: not empty, no invalid path characters, not too long.</summary>
        public static bool IsValidFilename(this string text)
        {
            if (string.IsNullOrWhiteSpace(text) || text.Length > 260) return false;
            return text.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.GetFileName(text).IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>The .txt file beside the file, or an empty string when there is none.</summary>
        public static string GetTextFile(this string fileName)
        {
            if (!fileName.IsValidFilename()) return string.Empty;
            var textFile = FileTypes.SetType(fileName, "txt");
            return File.Exists(textFile) ? textFile : string.Empty;
        }

        /// <summary>
        /// The first line holding the match, with up to contextLines lines on either side; an empty
        /// string when nothing matches.
        /// </summary>
        public static string ExcerptAround(string text, string match, int contextLines)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(match)) return string.Empty;
            var lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].IndexOf(match, StringComparison.OrdinalIgnoreCase) < 0) continue;
                int first = Math.Max(0, i - Math.Max(0, contextLines));
                int last = Math.Min(lines.Length - 1, i + Math.Max(0, contextLines));
                return string.Join(Environment.NewLine, lines, first, last - first + 1);
            }
            return string.Empty;
        }
    }

    public static partial class Folders
    {
        /// <summary>The Templates folder of the application's data, created when missing.</summary>
        public static string GetTemplateFolder()
        {
            return GetWritableAppDataPath(Path.Combine("Simple Software", "Templates"));
        }
    }

    public static partial class Files
    {
        /// <summary>
        /// Drops the file's own access rules so it takes its folder's. False where the file system
        /// keeps no such rules (as on Mono) or the change is refused.
        /// </summary>
        public static bool ResetToFolderPermissions(string filePath)
        {
            try
            {
                var security = new System.Security.AccessControl.FileSecurity();
                security.SetAccessRuleProtection(false, false);
                File.SetAccessControl(filePath, security);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static partial class Diag
    {
        /// <summary>Writes the message at Info level.</summary>
        public static void Write(string message)
        {
            Write(message, DiagLevel.Info);
        }
    }
}

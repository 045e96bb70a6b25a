using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Simple.FileFunctions
{
    /// <summary>
    /// The process-wide diagnostic log. A message is written when logging is enabled and its level
    /// is at or below Level; it goes to the attached file (one line each, with date, time and level)
    /// and to the Trace listeners. Writing never throws.
    /// </summary>
    public static partial class Diag
    {
        private static readonly object _sync = new object();
        private static string _logFile;

        /// <summary>The highest level written. Messages above it are dropped.</summary>
        public static DiagLevel Level { get; set; } = DiagLevel.Error;

        /// <summary>False stops all writing without changing Level or the attached file.</summary>
        public static bool Enabled { get; set; } = true;

        /// <summary>Set by services: their lines carry the word Service, so they can be told apart from
        /// the program's own lines in a shared log.</summary>
        public static bool RunningAsService { get; set; }

        /// <summary>The encoding of the log file.</summary>
        public static Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>The attached log file, or null.</summary>
        public static string LogFile { get { return _logFile; } }

        /// <summary>Sets Level from a host's int (0 off ... 4 verbose, 5 trace); values beyond are clamped.</summary>
        public static void SetLevel(int level)
        {
            Level = (DiagLevel)Math.Max(0, Math.Min((int)DiagLevel.Trace, level));
        }

        /// <summary>Writes from now on to this file (appended, its folder created).</summary>
        public static void Attach(string logFile)
        {
            lock (_sync)
            {
                _logFile = string.IsNullOrEmpty(logFile) ? null : logFile;
                try
                {
                    string folder = Path.GetDirectoryName(_logFile ?? string.Empty);
                    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>Stops writing to the attached file.</summary>
        public static void Detach()
        {
            lock (_sync) { _logFile = null; }
        }

        public static void Write(string message, DiagLevel level)
        {
            if (!IsOn(level)) return;
            string line = Line(message, level);
            lock (_sync)
            {
                try { Trace.WriteLine(line); } catch (Exception) { }
                if (_logFile != null) AppendLine(_logFile, line);
            }
        }

        /// <summary>Whether a message of this level is written.</summary>
        public static bool IsOn(DiagLevel level)
        {
            return Enabled && level != DiagLevel.Off && level <= Level;
        }

        /// <summary>Appends one line to a file that others may read or write at the same time.</summary>
        internal static void AppendLine(string file, string line)
        {
            try
            {
                using (var stream = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                using (var writer = new StreamWriter(stream, Encoding ?? Encoding.UTF8))
                    writer.WriteLine(line);
            }
            catch (Exception)
            {
            }
        }

        public static void Error(string message) { Write(message, DiagLevel.Error); }

        public static void Error(string message, Exception ex)
        {
            Write(ex == null ? message : message + " - " + ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace, DiagLevel.Error);
        }

        public static void Warn(string message) { Write(message, DiagLevel.Warning); }

        public static void Info(string message) { Write(message, DiagLevel.Info); }

        public static void Verbose(string message) { Write(message, DiagLevel.Verbose); }

        internal static string Line(string message, DiagLevel level)
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + Name(level) + (RunningAsService ? " Service" : string.Empty) + " " + message;
        }

        private static string Name(DiagLevel level)
        {
            switch (level)
            {
                case DiagLevel.Error: return "ERROR";
                case DiagLevel.Warning: return "WARN ";
                case DiagLevel.Info: return "INFO ";
                case DiagLevel.Verbose: return "DEBUG";
                default: return "TRACE";
            }
        }
    }
}

using System;

namespace Simple.FileFunctions
{
    /// <summary>
    /// A processing log of one worker object. With LogFile set, messages that pass Diag's level go
    /// to that file (through the trace listener named after it, where one is attached); without it they go to Diag.
    /// </summary>
    public class Log
    {
        public string LogFile { get; set; }

        /// <summary>Writes the text, tagged with its module when one is given.</summary>
        public void Append(string text, string module, DiagLevel level)
        {
            string message = string.IsNullOrEmpty(module) ? text : "[" + module + "] " + text;
            if (string.IsNullOrEmpty(LogFile) || string.Equals(LogFile, Diag.LogFile, StringComparison.OrdinalIgnoreCase))
            {
                Diag.Write(message, level);
                return;
            }
            if (!Diag.IsOn(level)) return;
            // A trace listener named after the file already holds it open: the line goes through it.
            var listener = System.Diagnostics.Trace.Listeners[LogFile];
            if (listener == null) { Diag.AppendLine(LogFile, Diag.Line(message, level)); return; }
            listener.WriteLine(Diag.Line(message, level));
            listener.Flush();
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;

namespace Simple.FileFunctions
{
    /// <summary>
    /// A trace listener that appends to a log file, each line starting with the date and time it was written.
    /// The file's folder is created when missing.
    /// </summary>
    public class DateTimeTextWriterTraceListener : TextWriterTraceListener
    {
        private bool _lineStarted;

        public DateTimeTextWriterTraceListener(string fileName)
            : base(Open(fileName))
        {
        }

        private static TextWriter Open(string fileName)
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            return new StreamWriter(stream) { AutoFlush = true };
        }

        public override void Write(string message)
        {
            if (!_lineStarted)
            {
                base.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " ");
                _lineStarted = true;
            }
            base.Write(message);
        }

        public override void WriteLine(string message)
        {
            Write(message);
            base.WriteLine(string.Empty);
            _lineStarted = false;
        }
    }
}

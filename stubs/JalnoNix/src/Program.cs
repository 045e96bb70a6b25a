// Stand-in for JalnoNix.exe, the main program that the service (002) starts for each job run.
// It does none of the program's work: it appends one line per start to a record file, so a run
// can be checked, and exits. The record file is JALNONIX_RECORD, or JalnoNix.runs.txt beside it.
// A line reads: start time (ISO), process id, then each argument in brackets.
// JALNONIX_SECONDS keeps it running that many seconds first (a job that is still busy).
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace JalnoNix
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string record = Environment.GetEnvironmentVariable("JALNONIX_RECORD");
            if (string.IsNullOrEmpty(record))
                record = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalnoNix.runs.txt");

            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")).Append(' ').Append(System.Diagnostics.Process.GetCurrentProcess().Id);
            foreach (string arg in args)
                line.Append(" [").Append(arg).Append(']');

            // Several runs can start at once: retry while another holds the file.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    using (var stream = new FileStream(record, FileMode.Append, FileAccess.Write, FileShare.Read))
                    using (var writer = new StreamWriter(stream))
                        writer.WriteLine(line.ToString());
                    break;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }

            int seconds;
            if (int.TryParse(Environment.GetEnvironmentVariable("JALNONIX_SECONDS"), out seconds) && seconds > 0)
                Thread.Sleep(seconds * 1000);
            return 0;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace FrontEnd.Tests.JalnoNixServiceTests
{
    /// <summary>
    /// The service's registry as 010 writes it, job files, and what the JalnoNix stand-in recorded.
    /// Each test starts from an empty service key and a folder of its own.
    /// </summary>
    public class ServiceSetup : IDisposable
    {
        public const string ServiceKey = @"SYSTEM\CurrentControlSet\Services\JalnoNixService";
        /// <summary>
        /// Module looks up the SiModule type in this assembly.
        /// </summary>
        public static readonly Assembly Service = typeof(global::JalnoNixService.SiService).Assembly;

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets its own
        /// folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "jalnonix-" + Guid.NewGuid().ToString("N"));
        public string Record => Path.Combine(Folder, "runs.txt");
        /// <summary>
        /// The job objects Load made, kept so Dispose can stop their timers.
        /// </summary>
        private readonly List<object> jobs = new List<object>();

        public ServiceSetup()
        {
            Directory.CreateDirectory(Folder);
            // The old key is removed first, so jobs left by an earlier run cannot carry into this
            // test.
            DeleteServiceKey();
            Registry.LocalMachine.CreateSubKey(ServiceKey + @"\Jobs").Dispose();
            // the launched stand-in inherits this
            Environment.SetEnvironmentVariable("JALNONIX_RECORD", Record);
        }

        /// <summary>A job file as the main program saves it; its input folder holds a file when hasInput.</summary>
        public string JobFile(string name, string folder = null, bool preIndex = false, bool hasInput = true)
        {
            // The folder argument only decides where the .sic file goes; the input and output
            // folders are always under Folder.
            folder = folder ?? Folder;
            string input = Path.Combine(Folder, name + "-in");
            Directory.CreateDirectory(input);
            // When hasInput is false, the input folder exists but is empty.
            if (hasInput) File.WriteAllText(Path.Combine(input, "page1.tif"), "x");
            string path = Path.Combine(folder, name + ".sic");
            File.WriteAllText(path, "<?xml version=\"1.0\"?><SIMPLE_CONFIG><JALNONIX_JOB><INDEX><PRE-INDEX_BATCH>" + preIndex +
                "</PRE-INDEX_BATCH></INDEX><BATCH><INPUT>" + input + "</INPUT><OUTPUT>" + Folder +
                "</OUTPUT><RECURSE_SUBFOLDERS>False</RECURSE_SUBFOLDERS></BATCH></JALNONIX_JOB></SIMPLE_CONFIG>");
            return path;
        }

        /// <summary>A job's settings as 010 writes them (JobAddNew, then JobSave of a schedule).</summary>
        public void AddJob(string path, string frequency, DateTime start, string arguments = "", string logLevel = "Info")
        {
            // For example, scheduled.sic gives "scheduled", which names both the value under Jobs
            // and the job's own subkey.
            string name = Path.GetFileNameWithoutExtension(path);
            string key = @"HKEY_LOCAL_MACHINE\" + ServiceKey;
            Registry.SetValue(key + @"\Jobs", name, path);
            key += @"\" + name;
            Registry.SetValue(key, "Path", path);
            Registry.SetValue(key, "Frequency", frequency);
            Registry.SetValue(key, "FrequencyDaily", "False");
            Registry.SetValue(key, "FrequencyUnits", "Minutes");
            Registry.SetValue(key, "FrequencyValue", "5");
            // The invariant culture writes the same text, such as 05/01/2024 08:00:00, whatever
            // the machine's culture is.
            Registry.SetValue(key, "StartDate", start.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Registry.SetValue(key, "StartTime", start.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Registry.SetValue(key, "EnableAppLog", "False");
            Registry.SetValue(key, "RetriesBeforeKill", "60");
            // This is the only setting written as an int (REG_DWORD); all the others are strings.
            Registry.SetValue(key, "RunState", 1);
            Registry.SetValue(key, "CmdArguments", arguments);
            Registry.SetValue(key, "LogLevel", logLevel);
            // out to Mono's files now, for a service started from here to read
            foreach (string written in new[] { ServiceKey + @"\Jobs", ServiceKey + @"\" + name })
                using (var k = Registry.LocalMachine.OpenSubKey(written, true)) k.Flush();
        }

        /// <summary>The service's wrapper of one job, as OnStart loads it.</summary>
        public global::JalnoNixService.ServiceJob Load(string name)
        {
            var job = new global::JalnoNixService.ServiceJob(name, 0);
            jobs.Add(job);
            return job;
        }

        /// <summary>The runs the JalnoNix stand-in recorded: each its list of arguments.</summary>
        public List<string[]> Runs(int atLeast, int seconds = 30)
        {
            // It polls until at least atLeast runs are recorded or the time runs out; on timeout
            // it returns what it has, possibly fewer runs, and does not throw.
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                // Each line is split on " [", the text before the first bracket is dropped, and
                // the closing ] is trimmed from each piece; "run [a] [b c]" gives ["a", "b c"].
                var runs = File.Exists(Record)
                    ? File.ReadAllLines(Record).Select(l => l.Split(new[] { " [" }, StringSplitOptions.None).Skip(1).Select(a => a.TrimEnd(']')).ToArray()).ToList()
                    : new List<string[]>();
                if (runs.Count >= atLeast || DateTime.Now > until) return runs;
                Thread.Sleep(250);
            }
        }

        public static object Call(Type type, object target, string name, params object[] args)
        {
            // The name must match exactly one method; an overloaded name makes GetMethod throw
            // AmbiguousMatchException. For static methods, target is null.
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            return type.GetMethod(name, flags).Invoke(target, args);
        }

        public static T Field<T>(object owner, string name)
        {
            // Only fields of the object's runtime type are searched; private fields declared in a
            // base class are not found.
            return (T)owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>The service run by mono-service keeps its process id in this lock file.</summary>
        public static string LockFile => Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? Path.GetTempPath(), "JalnoNixService.lock");

        public static void EndService()
        {
            // Any failure here (no lock file, unreadable id, process already gone) is ignored.
            try { System.Diagnostics.Process.GetProcessById(int.Parse(File.ReadAllText(LockFile).Trim())).Kill(); } catch (Exception) { }
            // a killed service leaves its lock file, which would keep the next one from starting
            Thread.Sleep(200);
            // File.Delete does not throw when the file is already missing.
            File.Delete(LockFile);
        }

        public static object Module(string name, params object[] args)
        {
            return Call(Service.GetType("JalnoNixService.SiModule"), null, name, args);
        }

        public static void StopTimers(object owner)
        {
            // Only non-public instance fields of the runtime type are looked at; timer fields that
            // are null are skipped.
            foreach (var field in owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (field.FieldType == typeof(System.Timers.Timer))
                    ((System.Timers.Timer)field.GetValue(owner))?.Stop();
        }

        private static void DeleteServiceKey()
        {
            try
            {
                // Passing false means a missing key is not an error.
                Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            }
            catch (IOException)
            {
                // another process (installutil /u) removed its folder under this process's cached
                // key: put the folder back so Mono's registry can drop the key too
                Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", ServiceKey.ToLowerInvariant().Replace('\\', '/')));
                // The folder recreated above is the key path in lower case with / separators. A
                // second failure here is not caught.
                Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            }
        }

        public virtual void Dispose()
        {
            // Timers are stopped before the key they read from is deleted.
            foreach (var job in jobs) StopTimers(job);
            DeleteServiceKey();
            Environment.SetEnvironmentVariable("JALNONIX_RECORD", null);
            // Only IOException is ignored, in which case the folder may remain; other exceptions
            // propagate.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>An SMTP listener on 127.0.0.1 that keeps each message it is sent.</summary>
    public sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which Port reads once the listener has started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Messages = new List<string>();

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public SmtpListener()
        {
            listener.Start();
            // Serve is not awaited, so the constructor returns while it waits for connections.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                // Once Dispose stops the listener, the pending accept throws and Serve returns;
                // this is what ends the loop.
                try { client = await listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                // Clients are handled one at a time: the next accept waits until this connection
                // closes.
                using (client)
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                using (var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 127.0.0.1 ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Any verb other than DATA or QUIT gets 250, so HELO, EHLO, MAIL FROM and
                        // RCPT TO all succeed.
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA")
                        {
                            writer.WriteLine("354 go on");
                            // The body, headers included, is read up to a line holding only "."; a
                            // leading dot on other lines is kept as sent.
                            var message = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".") message.AppendLine(line);
                            // Locked because WaitForMessage reads the list from another thread.
                            lock (Messages) Messages.Add(message.ToString());
                            writer.WriteLine("250 queued");
                        }
                        else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                }
            }
        }

        /// <summary>
        /// It returns the first message received, not the newest, or null after the timeout;
        /// messages are never removed.
        /// </summary>
        public string WaitForMessage(int seconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                lock (Messages) if (Messages.Count > 0) return Messages[0];
                Thread.Sleep(100);
            }
            return null;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}

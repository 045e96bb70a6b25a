// Stand-in for Windows' service manager as seen through System.ServiceProcess.ServiceController
// (Mono's throws NotImplementedException). A service is installed when its key under
// HKLM\SYSTEM\CurrentControlSet\Services holds an ImagePath (see ServiceInstaller). Start runs
// that program with mono-service and a lock file; the lock file holds the service's process id,
// so Status reads it and Stop ends that process with SIGTERM (mono-service then runs OnStop).
// The lock file is <name>.lock in MONO_REGISTRY_PATH (the registry folder of the run), or in the
// temp folder.
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; set; }

        /// <summary>The lock file mono-service keeps for this service.</summary>
        public static string LockFile(string serviceName)
        {
            string folder = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            if (string.IsNullOrEmpty(folder)) folder = Path.GetTempPath();
            return Path.Combine(folder, serviceName + ".lock");
        }

        /// <summary>The program registered for the service, or null when it is not installed.</summary>
        private string ImagePath()
        {
            // The service manager reads the key as the installer left it: Mono keeps one copy of a
            // key per process while a handle to it is open, so this process's handles are closed
            // (its changes written out) first.
            using (Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName)) { }
            using (Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName, true)) { }
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName))
            {
                var path = key?.GetValue("ImagePath") as string;
                return string.IsNullOrEmpty(path) ? null : path.Trim().Trim('"');
            }
        }

        /// <summary>The id of the running service process, or 0.</summary>
        private int RunningPid()
        {
            try
            {
                int pid;
                if (!int.TryParse(File.ReadAllText(LockFile(ServiceName)).Trim(), out pid)) return 0;
                using (var p = Process.GetProcessById(pid))
                    return p.HasExited ? 0 : pid;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (ImagePath() == null)
                    throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
                return RunningPid() != 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Refresh()
        {
        }

        public void Start()
        {
            string image = ImagePath();
            if (image == null)
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.",
                    new InvalidOperationException("The specified service does not exist as an installed service."));
            if (RunningPid() != 0)
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.",
                    new InvalidOperationException("An instance of the service is already running."));

            // A lock file left by a service that did not end cleanly (killed) would keep
            // mono-service from starting: the service is known not to run, so it goes.
            if (File.Exists(LockFile(ServiceName)))
                File.Delete(LockFile(ServiceName));

            // mono-service puts the service in the background and returns.
            var info = new ProcessStartInfo("mono-service",
                "-l:\"" + LockFile(ServiceName) + "\" -d:\"" + Path.GetDirectoryName(image) + "\" \"" + image + "\"");
            info.UseShellExecute = false;
            using (var p = Process.Start(info))
                p.WaitForExit();
        }

        public void Stop()
        {
            int pid = RunningPid();
            if (pid == 0)
                throw new InvalidOperationException("Cannot stop " + ServiceName + " service on computer '.'.",
                    new InvalidOperationException("The service has not been started."));
            var info = new ProcessStartInfo("kill", "-TERM " + pid);
            info.UseShellExecute = false;
            using (var p = Process.Start(info))
                p.WaitForExit();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime until = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow > until)
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Starts the host program under mono on a loopback port, passing it the port and a new temp site
 * folder, then blocks until the host prints its first line to stdout. The port comes from binding
 * a probe listener to port 0 and releasing it. Dispose kills the host if it is still running and
 * deletes the site folder. Tests share one instance as an xUnit class fixture and reach the
 * service through Url.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace FrontEnd.Tests.IxviZoTests
{
    /// <summary>
    /// 012's ASP.NET host (IxviZo.Host.exe) on a free port of 127.0.0.1, with its site in a folder of its own
    /// </summary>
    public sealed class WebJobHost : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Public so tests can write into the site's bin folder. The GUID gives each host a folder
        /// of its own.
        /// </summary>
        public readonly string site = Path.Combine(Path.GetTempPath(), "ixvizo-test-" + Guid.NewGuid().ToString("N"));

        public string Url { get; }

        public WebJobHost()
        {
            // the session tests hold several calls open at once
            ServicePointManager.DefaultConnectionLimit = 16;
            // Port 0 lets the OS pick an unused port. Stopping the probe frees that port for the
            // host to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/WebJob.asmx";

            process = Process.Start(new ProcessStartInfo("mono", $"\"{typeof(IxviZo.Host.Program).Assembly.Location}\" {port} \"{site}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // Any line on stdout counts as started. A null result means the host's output closed
            // first, and that is treated as a failed start.
            Task<string> started = process.StandardOutput.ReadLineAsync();
            if (!started.Wait(TimeSpan.FromSeconds(60)) || started.Result == null)
                throw new InvalidOperationException("IxviZo host did not start");
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(10000);
            process.Dispose();
            if (Directory.Exists(site))
                Directory.Delete(site, true);
        }
    }
}

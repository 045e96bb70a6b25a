// Member of the product's shared helper library (Simple.FileFunctions) that only 006 calls: the
// channel through which another process hands a procedure to a host that is already running.
// The channel is a TCP port on 127.0.0.1 (HKCU\Software\JalnoNix value JobHandoffPort, default
// 48140); the process that binds it holds the channel. A waiter connects and sends one line of
// name=value tokens; it gets back "BUSY" when the host can't take it, else the host's result
// codes (0 succeeded, 1 failed, 2 still going), one a line, until a final one.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Simple.FileFunctions
{
    public class JobHandoffServer
    {
        public const int DefaultPort = 48140;
        private readonly object _lock = new object();
        private TcpListener _listener;
        private TcpClient _pending;
        private string _pendingRequest;
        private TcpClient _running;

        public static JobHandoffServer Current { get; private set; }
        public bool Claimed { get; private set; }
        public bool HasPendingRequest { get { lock (_lock) { return _pending != null; } } }

        /// <summary>The port from the registry setting, or the default.</summary>
        public static int Port
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey("Software\\JalnoNix"))
                {
                    var value = key == null ? null : key.GetValue("JobHandoffPort");
                    int port;
                    return value != null && int.TryParse(value.ToString(), out port) ? port : DefaultPort;
                }
            }
        }

        /// <summary>Opens the channel once per process; Claimed is false when another process holds it.</summary>
        public static JobHandoffServer Start()
        {
            if (Current != null) { return Current; }
            var server = new JobHandoffServer();
            try
            {
                server._listener = new TcpListener(IPAddress.Loopback, Port);
                server._listener.Start();
                server.Claimed = true;
                new Thread(server.Accept) { IsBackground = true, Name = "JobHandoff" }.Start();
            }
            catch (SocketException ex) { Diag.Warn("Job handoff channel is held by another process: " + ex.Message); }
            Current = server;
            return server;
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                try
                {
                    client.ReceiveTimeout = 5000;
                    var request = new StreamReader(client.GetStream(), Encoding.UTF8).ReadLine() ?? string.Empty;
                    lock (_lock)
                    {
                        if (_pending == null && _running == null)
                        {
                            _pending = client;
                            _pendingRequest = request.Trim();
                            continue;
                        }
                    }
                    Send(client, "BUSY");
                    client.Close();
                }
                catch (Exception ex) { Diag.Warn("Job handoff request could not be read: " + ex.Message); client.Close(); }
            }
        }

        /// <summary>
        /// The waiting request, now the host's to run - or, when the host is not free, "BUSY" goes
        /// back to the waiter and nothing is returned.
        /// </summary>
        public string TakeRequest(bool hostFree)
        {
            lock (_lock)
            {
                if (_pending == null) { return string.Empty; }
                var client = _pending;
                _pending = null;
                if (!hostFree)
                {
                    Send(client, "BUSY");
                    client.Close();
                    return string.Empty;
                }
                _running = client;
                return _pendingRequest;
            }
        }

        /// <summary>Sends the result to the waiter; any result but 2 ends the hand-off. False when nobody listens.</summary>
        public bool Report(int result)
        {
            lock (_lock)
            {
                if (_running == null) { return false; }
                var sent = Send(_running, result.ToString());
                if (result != 2 || !sent)
                {
                    _running.Close();
                    _running = null;
                }
                return sent;
            }
        }

        private static bool Send(TcpClient client, string line)
        {
            try
            {
                // A waiter that has hung up reads as readable with nothing to read.
                if (client.Client.Poll(0, SelectMode.SelectRead) && client.Client.Available == 0) { return false; }
                var bytes = Encoding.UTF8.GetBytes(line + "\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}

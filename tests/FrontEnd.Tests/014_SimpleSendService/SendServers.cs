// Listeners the 014 tests send to: an SMTP sink on 127.0.0.1 written here, and an FTP server
// (Debian's python3-pyftpdlib) on a free port of 127.0.0.1 with its own folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FrontEnd.Tests.SimpleSendTests
{
    /// <summary>
    /// Minimal SMTP server on an OS-chosen loopback port. One background thread serves one
    /// connection at a time. Each message is recorded as "RCPT " plus its recipients, followed by
    /// the data lines joined with \n.
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Messages = new List<string>();

        public SmtpSink()
        {
            m_Listener.Start();
            // A background thread does not keep the test process alive after the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

        private void Serve()
        {
            try
            {
                // AcceptTcpClient throws once Dispose stops the listener. The outer catch then
                // ends the thread.
                while (true)
                    using (TcpClient client = m_Listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    using (StreamReader reader = new StreamReader(stream))
                    using (StreamWriter writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 sink");
                        string sLine, sRcpt = string.Empty;
                        while ((sLine = reader.ReadLine()) != null)
                        {
                            // The verb is the text before the first space, upper-cased, so case
                            // does not matter. For example, "RCPT TO:<a@localhost>" adds
                            // "<a@localhost> " to sRcpt.
                            string sVerb = sLine.Split(' ')[0].ToUpperInvariant();
                            if (sVerb == "QUIT") { writer.WriteLine("221 bye"); break; }
                            if (sVerb == "RCPT") sRcpt += sLine.Substring(sLine.IndexOf(':') + 1).Trim() + " ";
                            // Every command other than QUIT and DATA, such as HELO or MAIL, just
                            // gets 250.
                            if (sVerb != "DATA") { writer.WriteLine("250 ok"); continue; }
                            writer.WriteLine("354 go");
                            // Putting the recipients first lets tests check addressing with a
                            // plain Contains on the message.
                            System.Text.StringBuilder data = new System.Text.StringBuilder("RCPT " + sRcpt + "\n");
                            while ((sLine = reader.ReadLine()) != null && sLine != ".") data.Append(sLine).Append('\n');
                            lock (Messages) Messages.Add(data.ToString());
                            // Reset so the next message on the same connection carries only its
                            // own recipients.
                            sRcpt = string.Empty;
                            writer.WriteLine("250 queued");
                        }
                    }
            }
            catch (Exception) { }
        }

        public void Dispose() { m_Listener.Stop(); }
    }

    /// <summary>
    /// Runs pyftpdlib as a child python3 process serving Root with write access (-w). The port is
    /// found the same way as in WebJobHost.
    /// </summary>
    internal sealed class FtpServer : IDisposable
    {
        private readonly Process m_Server;
        public readonly string Root;
        public readonly int Port;

        public FtpServer(string sRoot)
        {
            Root = sRoot;
            Directory.CreateDirectory(Root);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            m_Server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -w -d " + Root) { UseShellExecute = false, RedirectStandardError = true });
            // stderr is redirected and drained with an empty handler so a full pipe cannot stall
            // the server.
            m_Server.ErrorDataReceived += (s, e) => { };
            m_Server.BeginErrorReadLine();
            // Tries to connect every 100 ms, up to 100 times (about 10 seconds). The first
            // accepted connection means the server is listening.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", Port)) return; } catch (SocketException) { }
            throw new InvalidOperationException("FTP server did not start");
        }

        public void Dispose()
        {
            // Errors are ignored, for example when the process has already exited.
            try { m_Server.Kill(); m_Server.WaitForExit(5000); } catch (Exception) { }
        }
    }
}

// Stands in for the ASP.NET host (IIS) of 012's WebJob.asmx: Debian's xsp4 crashes on Mono 6.8.
// It lays out the site (WebJob.asmx, bin/IxviZo.dll), creates the ASP.NET application domain and
// hands each request of an HttpListener on 127.0.0.1 to HttpRuntime.ProcessRequest.
// Usage: IxviZo.Host.exe [PORT] [SITE_FOLDER]   (port 8085, site folder "site-PORT" beside the exe)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace IxviZo.Host
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            string site = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site-" + port));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            using (Stream page = typeof(Program).Assembly.GetManifestResourceStream("WebJob.asmx"))
            using (FileStream file = File.Create(Path.Combine(site, "WebJob.asmx")))
                page.CopyTo(file);
            foreach (string assembly in new[] { typeof(IxviZo.WebJob).Assembly.Location, typeof(Program).Assembly.Location })
                File.Copy(assembly, Path.Combine(site, "bin", Path.GetFileName(assembly)), true);

            // ASP.NET unloads the site's domain on a change to its web.config, Global.asax or a .dll in bin/: a new domain serves on, as IIS recycles
            while (true)
            {
                try { ((SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site)).Listen(port); }
                catch (AppDomainUnloadedException) { }
            }
        }
    }

    /// <summary>
    /// lives in the ASP.NET application domain: listens and processes the requests there
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        public void Listen(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"IxviZo: http://127.0.0.1:{port}/WebJob.asmx");
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    // Mono's listener answers a request it refuses itself (411 for a POST without length) and still hands it on
                    if (context.Response.StatusCode == 200)
                        ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
                }
            }
            finally { listener.Close(); }   // the port is free for the next domain
        }
    }

    /// <summary>
    /// one request of the HttpListener, as ASP.NET reads and answers it
    /// </summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly MemoryStream response = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            var read = new MemoryStream();
            context.Request.InputStream.CopyTo(read);
            body = read.ToArray();
        }

        public override string GetHttpVerbName() => context.Request.HttpMethod;
        public override string GetHttpVersion() => "HTTP/" + context.Request.ProtocolVersion;
        public override string GetLocalAddress() => context.Request.LocalEndPoint.Address.ToString();
        public override int GetLocalPort() => context.Request.LocalEndPoint.Port;
        public override string GetRemoteAddress() => context.Request.RemoteEndPoint.Address.ToString();
        public override int GetRemotePort() => context.Request.RemoteEndPoint.Port;

        public override string GetKnownRequestHeader(int index) => context.Request.Headers[GetKnownRequestHeaderName(index)];
        public override string GetUnknownRequestHeader(string name) => context.Request.Headers[name];
        public override string[][] GetUnknownRequestHeaders() =>
            context.Request.Headers.AllKeys.Where(name => GetKnownRequestHeaderIndex(name) < 0)
                .Select(name => new[] { name, context.Request.Headers[name] }).ToArray();

        public override byte[] GetPreloadedEntityBody() => body;
        public override bool IsEntireEntityBodyIsPreloaded() => true;

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) => SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // the listener writes the length and connection headers itself
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                context.Response.ContentType = value;
            else if (!new[] { "Content-Length", "Transfer-Encoding", "Connection", "Keep-Alive" }.Contains(name, StringComparer.OrdinalIgnoreCase))
                context.Response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length) => response.Write(data, 0, length);

        public override void EndOfRequest()
        {
            context.Response.ContentLength64 = response.Length;
            context.Response.OutputStream.Write(response.GetBuffer(), 0, (int)response.Length);
            context.Response.Close();
        }
    }
}

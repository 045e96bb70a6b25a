/*
 * Drives the queue service over SOAP against the one host shared by the class. The tests cover
 * adding, counting, listing and taking jobs, per-session lists, first-in-first-out order, empty
 * results, and waiting clients woken by a job or by their session's removal. They also check that
 * a POST without a length is refused and that the site answers after ASP.NET reloads it. Because
 * the queue outlives each test, the constructor drains it first. Each test builds its own proxy
 * with Client().
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Simple.WebJob;
using Xunit;

namespace FrontEnd.Tests.IxviZoTests
{
    /// <summary>
    /// 012's WebJob service over SOAP through 001's proxy, against 012's host
    /// </summary>
    public class WebJobTests : IClassFixture<WebJobHost>
    {
        private readonly WebJobHost host;

        public WebJobTests(WebJobHost host)
        {
            this.host = host;
            // every test starts from an empty queue
            WebJob client = Client();
            // GetJob returns "" on an empty queue, as An_empty_queue_gives_no_job asserts, so the
            // loop ends once every leftover job has been taken.
            while (client.GetJob() != "") { }
        }

        /// <summary>
        /// The 20-second timeout bounds the blocking WaitForJob calls, so a test fails instead of
        /// hanging.
        /// </summary>
        private WebJob Client() => new WebJob { Url = host.Url, Timeout = 20000 };

        [Fact]
        public void A_job_added_is_counted_listed_and_taken()
        {
            WebJob client = Client();
            Guid session = Guid.NewGuid();

            client.AddJob(session, @"C:\Jobs\scan.sic");

            Assert.Equal(1, client.JobCount(session));
            Assert.Equal(new[] { @"C:\Jobs\scan.sic" }, client.GetAllJobs());
            // as 002 polls the queue
            Assert.Equal(@"C:\Jobs\scan.sic", new WebJob { Url = host.Url }.GetJob());
            Assert.Equal(0, client.JobCount(session));
        }

        [Fact]
        public void Session_jobs_are_the_jobs_that_session_added()
        {
            WebJob client = Client();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            client.AddJob(first, "a.sic");
            client.AddJob(second, "b.sic");
            client.AddJob(first, "c.sic");

            Assert.Equal(new[] { "a.sic", "c.sic" }, client.GetSessionJobs(first));
            Assert.Equal(new[] { "b.sic" }, client.GetSessionJobs(second));
            // A session that never added anything gets an empty list rather than an error.
            Assert.Empty(client.GetSessionJobs(Guid.NewGuid()));
        }

        [Fact]
        public void Jobs_are_taken_in_the_order_they_were_added()
        {
            WebJob client = Client();
            client.AddJob(Guid.NewGuid(), "1.sic");
            client.AddJob(Guid.NewGuid(), "2.sic");
            client.AddJob(Guid.NewGuid(), "3.sic");
            Assert.Equal("1.sic", client.GetJob());

            // 1.sic was already taken, so 4.sic queues behind 2.sic and 3.sic, and listing and
            // taking both keep that order.
            client.AddJob(Guid.NewGuid(), "4.sic");

            Assert.Equal(new[] { "2.sic", "3.sic", "4.sic" }, client.GetAllJobs());
            Assert.Equal(new[] { "2.sic", "3.sic", "4.sic" }, new[] { client.GetJob(), client.GetJob(), client.GetJob() });
        }

        [Fact]
        public void An_empty_queue_gives_no_job()
        {
            WebJob client = Client();

            Assert.Equal("", client.GetJob());
            Assert.Equal(0, client.JobCount(Guid.NewGuid()));
            Assert.Empty(client.GetAllJobs());
        }

        [Fact]
        public void Waiting_clients_are_woken_in_turn_by_new_jobs()
        {
            WebJob client = Client();
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();
            client.AddServiceClient(first);
            client.AddServiceClient(second);
            try
            {
                // Each wait uses its own task and proxy so both calls are open at once. This
                // relies on the connection limit the host fixture raised.
                Task<string> firstWait = Task.Run(() => Client().WaitForJob(first));
                Task<string> secondWait = Task.Run(() => Client().WaitForJob(second));
                // The pause lets both waits reach the server before any job arrives.
                Thread.Sleep(500);

                client.AddJob(Guid.NewGuid(), "x.sic");
                client.AddJob(Guid.NewGuid(), "y.sic");

                // Which waiter receives which job is not fixed, so the results are sorted before
                // they are compared.
                Assert.Equal(new[] { "x.sic", "y.sic" }, new[] { firstWait.Result, secondWait.Result }.OrderBy(job => job));
                // A session that is still registered does not report closing.
                Assert.False(client.IsSessionClosing(first));
            }
            finally
            {
                // Removal sits in finally so a failed assert cannot leave registered clients
                // behind for later tests.
                client.RemoveServiceClient(first);
                client.RemoveServiceClient(second);
            }
        }

        [Fact]
        public void Removing_a_session_wakes_its_waiting_client_without_a_job()
        {
            WebJob client = Client();
            Guid session = Guid.NewGuid();
            client.AddServiceClient(session);
            Task<string> wait = Task.Run(() => Client().WaitForJob(session));
            Thread.Sleep(500);

            client.RemoveServiceClient(session);

            Assert.Equal("", wait.Result);
            // Once removed, the session reports closing, and its pending wait has already returned
            // "".
            Assert.True(client.IsSessionClosing(session));
        }

        [Fact]
        public void A_post_without_length_is_refused_and_the_host_serves_on()
        {
            WebJob client = Client();
            client.AddJob(Guid.NewGuid(), "kept.sic");
            using (var tcp = new System.Net.Sockets.TcpClient("127.0.0.1", new Uri(host.Url).Port))
            {
                // The request has no Content-Length header and no body, so only the status line is
                // read back.
                byte[] post = System.Text.Encoding.ASCII.GetBytes("POST /WebJob.asmx/GetJob HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                tcp.GetStream().Write(post, 0, post.Length);
                Assert.Equal("HTTP/1.1 411 Length Required", new System.IO.StreamReader(tcp.GetStream()).ReadLine());
            }

            // The job added earlier is still queued, which shows the refused request left the host
            // and its queue working.
            Assert.Equal("kept.sic", client.GetJob());
        }

        [Fact]
        public void The_host_serves_again_after_ASPNET_unloads_the_site()
        {
            WebJob client = Client();
            client.AddJob(Guid.NewGuid(), "before.sic");
            // a change to a .dll in the site's bin/ makes ASP.NET unload the site's domain, as IIS recycles it
            System.IO.File.Copy(typeof(IxviZo.WebJob).Assembly.Location, System.IO.Path.Combine(host.site, "bin", "IxviZo.dll"), true);

            // Overwriting IxviZo.dll in bin makes ASP.NET unload the site. Calls fail while the
            // site reloads and are caught and retried.
            string[] jobs = null;
            // Up to 60 tries 500 ms apart (about 30 seconds), stopping at the first successful
            // call that returns an empty list.
            for (int i = 0; i < 60 && (jobs == null || jobs.Length > 0); i++)
            {
                Thread.Sleep(500);
                try { jobs = client.GetAllJobs(); } catch (Exception) { }
            }
            // before.sic is gone, so the answer came from a fresh domain with an empty queue.
            Assert.Empty(jobs);   // a new domain, with a new queue, answers
        }
    }
}

/*
 * Keeps an in-memory queue of file-path jobs, each tagged with the session that added it, and
 * hands them out to registered client sessions through web methods. Clients register with
 * AddServiceClient, then block in WaitForJob on their own AutoResetEvent. AddJob queues a job and
 * wakes one registered client, chosen in round-robin order through the static CurrentService
 * index. RemoveServiceClient marks a session as closing and wakes it, so a blocked WaitForJob
 * returns an empty string. All state is static, so every request in the process shares it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Threading;

namespace IxviZo
{
    /// <summary>
    /// Interface to distribute jobs
    /// </summary>
    [WebService(Namespace = "http://webservice.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebJob : System.Web.Services.WebService
    {
        /// <summary>
        /// client session
        /// </summary>
        private class ServiceClient
        {
            /// <summary>
            /// when set then session is closing
            /// </summary>
            public bool SessionClosing = false;
            /// <summary>
            /// a client wait here for a job
            /// </summary>
            public AutoResetEvent GetJobContinue = new AutoResetEvent(false);
            /// <summary>
            /// client server name
            /// </summary>
            public string ServerName = string.Empty;
        }
        /// <summary>
        /// jobs awaiting for clients
        /// </summary>
        private static List<KeyValuePair<Guid, string>> jobs = new List<KeyValuePair<Guid, string>>();
        /// <summary>
        /// client sessions
        /// </summary>
        private static Dictionary<Guid, ServiceClient> services = new Dictionary<Guid, ServiceClient>();
        /// <summary>
        /// whose turn to get job to process
        /// </summary>
        private static int CurrentService = 0;
        /// <summary>
        /// amount of awaiting jobs
        /// </summary>
        [WebMethod]
        public int JobCount(Guid sessionID)
        {
            // The count covers the queued jobs of every session, not only the given one.
            return (jobs.Count);
        }
        /// <summary>
        /// add job for clients
        /// </summary>
        [WebMethod]
        public void AddJob(Guid sessionID, string filePath)
        {
            lock (jobs)
            {
                jobs.Add(new KeyValuePair<Guid, string>(sessionID, filePath));
            }
            // Each added job wakes at most one registered client; with no clients, the job stays
            // queued until GetJob takes it or a later wake-up does.
            if (services.Count > 0)
                lock (services)
                {
                    try
                    {
                        // Wraps the round-robin index after clients are removed; e.g. with 3
                        // clients and CurrentService at 3, client 0 is signalled and the index
                        // becomes 1.
                        if (CurrentService >= services.Count)
                            CurrentService = 0;
                        services.Values.ElementAt(CurrentService).GetJobContinue.Set();
                        CurrentService++;
                    }
                    catch
                    {
                        // If signalling throws, the client at the current index is dropped from
                        // the sessions.
                        services.Remove(services.Keys.ElementAt(CurrentService));
                    }
                }
        }
        /// <summary>
        /// add client session
        /// </summary>
        [WebMethod]
        public void AddServiceClient(Guid SessionID)
        {
            // Registering an existing SessionID again keeps its current session and event.
            lock (services)
                if (!services.ContainsKey(SessionID))
                    services.Add(SessionID, new ServiceClient{ });
        }
        /// <summary>
        /// remove client session
        /// </summary>
        [WebMethod]
        public void RemoveServiceClient(Guid SessionID)
        {
            lock (services)
                if (services.ContainsKey(SessionID))
                {
                    // The flag is set before the signal so the woken WaitForJob sees the session
                    // closing and returns empty instead of taking a job.
                    services[SessionID].SessionClosing = true;
                    services[SessionID].GetJobContinue.Set();
                    // Gives the woken waiter a short moment to check its session before the entry
                    // is removed.
                    Thread.Sleep(50);
                    services.Remove(SessionID);
                }
        }
        /// <summary>
        /// gets all the jobs 
        /// </summary>
        [WebMethod]
        public List<string> GetAllJobs()
        {
            List<string> ret = new List<string>();
            // Copies the paths under the lock, so the caller gets a snapshot that later queue
            // changes do not affect.
            lock (jobs)
                foreach (KeyValuePair<Guid, string> job in jobs)
                    ret.Add(job.Value);
            return ret;
        }
        /// <summary>
        /// gets the jobs of a session
        /// </summary>
        [WebMethod]
        public List<string> GetSessionJobs(Guid SessionID)
        {
            List<string> ret = new List<string>();
            // The lock is taken only when the session has at least one queued job; otherwise the
            // result is an empty list.
            if (jobs.Any(job => job.Key == SessionID))
                lock (jobs)
                    foreach (KeyValuePair<Guid, string> job in jobs)
                        if (job.Key == SessionID)
                            ret.Add(job.Value);
            return ret;
        }
        /// <summary>
        /// wait for jobs
        /// </summary>
        [WebMethod]
        public string WaitForJob(Guid SessionID)
        {
            string job = string.Empty;
            // An unregistered session gets an empty string at once; a registered one blocks until
            // AddJob or RemoveServiceClient signals its event.
            if (services.ContainsKey(SessionID))
                if (services[SessionID].GetJobContinue.WaitOne())
                    if (jobs.Count > 0)
                        if (services.ContainsKey(SessionID))
                            if (!services[SessionID].SessionClosing)
                                lock (jobs)
                                    if (jobs.Count > 0)
                                    {
                                        // Jobs leave from the head in the order they were added;
                                        // the count is checked again inside the lock because
                                        // another caller may take the last job between the checks.
                                        job = jobs.First().Value.ToString();
                                        jobs.RemoveAt(0);
                                    }
            return job;
        }
        /// <summary>
        /// get job without waiting
        /// </summary>
        [WebMethod]
        public string GetJob()
        {
            string job = string.Empty;
            lock (jobs)
                if (jobs.Count > 0)
                {
                    // Same first-in, first-out removal as WaitForJob, but it needs no session and
                    // returns an empty string at once when the queue is empty.
                    job = jobs.First().Value.ToString();
                    jobs.RemoveAt(0);
                }

            return job;
        }
        /// <summary>
        /// if a session is closing
        /// </summary>
        [WebMethod]
        public bool IsSessionClosing(Guid SessionID)
        {
            // A session that was never added or has been removed counts as closing.
            return !(services.ContainsKey(SessionID)) || services[SessionID].SessionClosing;
        }
    }
}

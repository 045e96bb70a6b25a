using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace JalnoNixService
{
    /// <summary>
    /// Ends a job's whole process tree once the tree has used almost no CPU for a full IdleWindow.
    /// Samples are taken once every PollInterval.
    /// </summary>
    static class ChildWatchdog
    {
        //Ends what it runs when it stops responding. The child is judged by the CPU that it and its own
        //children have used over the last IdleWindow rather than by how long it has run.
        internal static readonly TimeSpan IdleWindow = TimeSpan.FromMinutes(30);
        /// <summary>
        /// A tree that uses less than this much CPU over a full window is ended. One second or more
        /// keeps it running.
        /// </summary>
        internal static readonly TimeSpan IdleCpu = TimeSpan.FromSeconds(1);
        static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Returns true when the tree was ended for being idle, and false when the process exited
        /// by itself. Each sample holds the total CPU the tree has used so far.
        /// </summary>
        internal static bool WaitForExit(Process process, string jobName)
        {
            var samples = new Queue<KeyValuePair<DateTime, TimeSpan>>();
            var seen = new Dictionary<int, TimeSpan>();
            while (!process.WaitForExit((int)PollInterval.TotalMilliseconds))
            {
                DateTime now = DateTime.UtcNow;
                TimeSpan cpu = TreeCpu(process.Id, seen);
                samples.Enqueue(new KeyValuePair<DateTime, TimeSpan>(now, cpu));

                //Keep the oldest sample that is still a whole window back, so the busy-ness is read over
                //the last IdleWindow and not over whatever slice of it has happened since the job started.
                while (samples.Count > 1 && now - PeekSecond(samples).Key >= IdleWindow)
                {
                    samples.Dequeue();
                }
                // The baseline is the newest sample that is at least a window old. For example, at
                // 31:00 the 0:30 sample is dropped and the 1:00 sample is kept.
                KeyValuePair<DateTime, TimeSpan> baseline = samples.Peek();
                // Until some sample is a full window old, the job is never ended. With 30 s polls,
                // the first check that can end it comes at about 30:30, against the 0:30 sample.
                if (now - baseline.Key < IdleWindow) continue;
                if (cpu - baseline.Value >= IdleCpu) continue;

                ServiceLog.Warn("Process " + process.Id + " for " + jobName + " has used " + (cpu - baseline.Value).TotalSeconds.ToString("0.0") + " s of CPU in " + IdleWindow.TotalMinutes + " minutes and is not responding. Ending it so the job can run again.");
                KillTree(process.Id);
                // Waits up to one minute for the kill to take effect. Any failure here is ignored,
                // and the job is still reported as ended.
                try { process.WaitForExit(60000); } catch (Exception) { }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The caller must make sure the queue holds at least two samples.
        /// </summary>
        static KeyValuePair<DateTime, TimeSpan> PeekSecond(Queue<KeyValuePair<DateTime, TimeSpan>> q)
        {
            using (var e = q.GetEnumerator())
            {
                e.MoveNext();
                e.MoveNext();
                return e.Current;
            }
        }

        /// <summary>
        /// The CPU of every process of the tree seen at any sample, by id. One that has exited
        /// keeps the CPU it had at its last sample, so the total never falls back. A child that
        /// starts and exits between two samples is not seen.
        /// </summary>
        static TimeSpan TreeCpu(int rootId, Dictionary<int, TimeSpan> seen)
        {
            foreach (int id in Tree(rootId))
            {
                try
                {
                    using (Process p = Process.GetProcessById(id))
                        seen[id] = p.TotalProcessorTime;
                }
                catch (Exception) { }
            }
            TimeSpan total = TimeSpan.Zero;
            foreach (TimeSpan cpu in seen.Values)
                total += cpu;
            return total;
        }

        //Leaves first, so that no child is left running after its parent has gone.
        static void KillTree(int rootId)
        {
            var ids = Tree(rootId);
            // Tree lists parents before their children, so walking it backwards ends the deepest
            // processes first.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                try
                {
                    using (Process p = Process.GetProcessById(ids[i]))
                        p.Kill();
                }
                catch (Exception ex)
                {
                    // GetProcessById throws ArgumentException for a process that has already
                    // exited. That is the outcome wanted here, so it is not logged.
                    if (!(ex is ArgumentException))
                        ServiceLog.Warn("Could not end process " + ids[i] + " - " + ex.Message);
                }
            }
        }

        static List<int> Tree(int rootId)
        {
            var ids = new List<int> { rootId };
            var parents = new List<KeyValuePair<int, int>>();
            IntPtr snap;
            // If the snapshot fails, or kernel32 is not there (Mono on Linux), only the root is
            // returned, so only the root is measured or ended.
            try { snap = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0); }
            catch (Exception) { return ids; }
            if (snap == INVALID_HANDLE_VALUE) return ids;
            try
            {
                // dwSize must be set before Process32First, or the call fails.
                var entry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };
                if (Process32First(snap, ref entry))
                {
                    do
                        parents.Add(new KeyValuePair<int, int>((int)entry.th32ProcessID, (int)entry.th32ParentProcessID));
                    while (Process32Next(snap, ref entry));
                }
            }
            finally
            {
                CloseHandle(snap);
            }
            // This is an indexed loop because ids grows while it runs. Each added id is then
            // searched for children in turn, which gives breadth-first order.
            for (int i = 0; i < ids.Count; i++)
            {
                foreach (var p in parents)
                {
                    if (p.Value != ids[i]) continue;
                    if (p.Key == ids[i]) continue;
                    // This keeps ids free of duplicates, so a loop in the parent ids cannot make
                    // the walk run forever.
                    if (ids.Contains(p.Key)) continue;
                    ids.Add(p.Key);
                }
            }
            return ids;
        }

        const uint TH32CS_SNAPPROCESS = 0x00000002;
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// The layout must match the Unicode form of the native entry. 260 is the fixed length of
        /// the name buffer. IntPtr keeps the heap id pointer-sized on both 32-bit and 64-bit
        /// processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);
    }
}

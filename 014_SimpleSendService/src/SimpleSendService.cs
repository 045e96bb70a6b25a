/*
 * Windows service that builds, on start, a schedule for each project path in the registry setting
 * and then wakes once a minute. Each tick drops runners whose thread has ended, asks every
 * schedule whether the current minute is due, and starts a CProjectRunner for each due project
 * that has no runner left in the list. Runners work on their own threads, so a long project does
 * not hold up the tick, and a project is not started again while its runner is still listed.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Timers;
using System.IO;
using SimpleSend.BLL;
using SimpleShared.Utils;
using RegSettings = BarcodeConfigurator.RegSettings;
using System.Reflection;
using System.Threading;
using Simple.FileFunctions;

namespace SimpleSendService
{
    public partial class SimpleSendService : System.ServiceProcess.ServiceBase
    {
        List<CProject> lstProjects = new List<CProject>();
        List<CProjectTimer> lstProjTimers = new List<CProjectTimer>();

        /// <summary>
        /// Runners that may still be working. Ticks remove those whose thread has finished and
        /// compare file names against the rest.
        /// </summary>
        volatile List<CProjectRunner> lstProjRunners = new List<CProjectRunner>();
        public List<CProjectRunner> ProjectRunners
        {
            get { return lstProjRunners; }
        }

        public SimpleSendService()   
        {
            InitializeComponent();
        }

        private string StartupPath
        {
            get
            {
                return Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(6);
            }
        }

        /// <summary>
        /// ServiceRunning is set after every listed project has been tried. The minute timer is
        /// created last, so no tick happens before the schedules are loaded.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Diag.RunningAsService = true;
            try
            {
                // The registry value holds project file paths separated by ';'; a project that
                // fails to load is reported and the remaining projects are still loaded.
                foreach (string strProj in
                    RegSettings.Instance.SendServiceProject.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    try
                    {
                        lstProjTimers.Add(new CProjectTimer(strProj));
                    }
                    catch (Exception exc)
                    {
                        ExceptionProcessor.Process(exc);
                    }
                }

                ExceptionProcessor.ServiceRunning = true;
            }
            catch (Exception e)
            {
                ExceptionProcessor.Process(e);
            }

            DebugLog.ResetLog();
            DebugLog.FileName = RegSettings.Instance.SendDebugLog;

            // 60,000 ms, one tick per minute, matching isRunTime's minute precision.
            EventTimer = new System.Timers.Timer(1000 * 60);
            EventTimer.Elapsed += new ElapsedEventHandler(EventTimer_Elapsed);
            EventTimer.Enabled = true;
            EventTimer.Start();
        }

        /// <summary>
        /// Only the timer is halted; runner threads already started are left running.
        /// </summary>
        protected override void OnStop()
        {
            EventTimer.Stop();
        }

        private void EventTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped while the handler works and restarted at its end, so a slow
            // tick cannot overlap the next one.
            EventTimer.Stop();
            DateTime dateNow = System.DateTime.Now;

            // Walked backwards so RemoveAt does not shift runners not yet visited.
            for (int i = ProjectRunners.Count - 1; i >= 0; i--)
            {
                if (!ProjectRunners[i].IsRunning)
                {
                    ProjectRunners.RemoveAt(i);
                    GC.Collect();
                }
            }

            foreach (var projTimer in lstProjTimers)
            {
                if (projTimer.isRunDay(dateNow) && projTimer.isRunTime(dateNow))
                {

                    bool bProjectExists = false;
                    foreach (var runner in ProjectRunners)
                    {
                        // The comparison is exact, so the same project under a differently written
                        // path counts as a different project.
                        if (projTimer.FileName == runner.FileName)
                        {
                            bProjectExists = true;
                        }
                    }
                    if (bProjectExists == false)
                    {
                        try
                        {
                            // Constructing the runner opens the project. On failure the error is
                            // reported and no runner is added, so the project is tried again at
                            // its next due minute.
                            CProjectRunner projectRunner = new CProjectRunner(projTimer.FileName);
                            ProjectRunners.Add(projectRunner);
                            projectRunner.SpawnProject();
                        }
                        catch (Exception exc)
                        {
                            ExceptionProcessor.Process(exc);
                        }
                    }
                }
            }

            EventTimer.Start();
        }

        /// <summary>
        /// Same naming rule as CProjectRunner.GetFileName: the plain name in the destination
        /// folder, or -0000 to -9999 added before the extension when it is taken.
        /// </summary>
        private string GetFileName(string sSourceFileName, string sDestenationDirectory)
        {
            string sFile = Path.Combine(sDestenationDirectory,
                Path.GetFileName(sSourceFileName));
            if (!Directory.Exists(sDestenationDirectory))
            {
                try
                {
                    Directory.CreateDirectory(sDestenationDirectory);
                }
                catch (Exception exc)
                {
                    throw new ApplicationException(string.Format("{0}: {1}",
                        Localizer.GetString("TransferStatusForm_CanotCreateDir"),
                        sDestenationDirectory), exc);
                }
            }
            if (File.Exists(sFile))
            {
                string sNewfileName = string.Empty;
                for (int i = 0; i <= 9999; i++)
                {
                    string szFName = i.ToString();
                    int iLen = 4 - szFName.Length;
                    for (int j = 0; j < iLen; j++)

                    {
                        szFName = "0" + szFName;
                    }
                    sNewfileName = Path.Combine(sDestenationDirectory, string.Format("{0}-{1}{2}",
                        Path.GetFileNameWithoutExtension(sSourceFileName),
                        szFName, Path.GetExtension(sSourceFileName)));
                    if (!File.Exists(sNewfileName))
                    {
                        break;
                    }
                }
                if (sNewfileName != string.Empty)
                {
                    sFile = sNewfileName;
                }
                else
                {
                    throw new ApplicationException("Can't create file!");
                }
            }

            return sFile;
        }

    }
}

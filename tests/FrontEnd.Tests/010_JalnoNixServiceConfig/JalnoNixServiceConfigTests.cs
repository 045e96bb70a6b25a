/*
 * Drives the configuration program's main window against the registry and the service. Each test
 * gets a fresh ConfigSetup, which supplies the form, reflective calls into it and the answers to
 * its dialogs, and the test disposes it afterwards. Tests act through the window's click handlers
 * and private methods, and they poll with Dialogs.Until so that timers and dialogs can run. They
 * then check what the service side reads: registry values, the job list, loaded job settings and
 * log lines. Tests that start the service always end it in a finally block.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Simple.FileFunctions;
using FrontEnd.Tests.JalnoNixServiceTests;
using Xunit;

namespace FrontEnd.Tests.JalnoNixServiceConfigTests
{
    /// <summary>
    /// 010's jobs through its main window as the program opens it, against the registry and the
    /// service (002) as they meet.
    /// </summary>
    public class JalnoNixServiceConfigTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own setup and its own
        /// window.
        /// </summary>
        private readonly ConfigSetup setup = new ConfigSetup();
        private const string Service = @"HKEY_LOCAL_MACHINE\" + ServiceSetup.ServiceKey;

        public void Dispose() => setup.Dispose();

        /// <summary>
        /// Writes a quoted ImagePath that points at the service assembly and creates an empty Jobs
        /// key. The tests that start the service or add jobs call this first.
        /// </summary>
        private static void Install()
        {
            Registry.SetValue(Service, "ImagePath", "\"" + ServiceSetup.Service.Location + "\"");
            Registry.LocalMachine.CreateSubKey(ServiceSetup.ServiceKey + @"\Jobs").Dispose();
        }

        [Fact]
        public void InstallAndUninstall_RegisterTheServiceAsItsManagerWould()
        {
            // Answers only the startup-mode dialog, choosing Manual. Returning false for any other
            // form makes Dialogs forget it, so that form is offered again on the next tick.
            setup.Dialogs.Answer = f =>
            {
                if (!(f is global::JalnoNixServiceConfig.ServiceStartupMode mode)) return false;
                ServiceSetup.Field<RadioButton>(mode, "rbManual").Checked = true;
                ServiceSetup.Field<Button>(mode, "cmdOk").PerformClick();
                return true;
            };
            ServiceSetup.Field<ComboBox>(setup.Form, "ddlServiceAccount").SelectedIndex = 0;

            setup.Click("cmdServiceInstall_Click");

            // installutil runs in a process of its own: what it registered is read from Mono's registry files
            string values = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), @"LocalMachine/system/currentcontrolset/services/jalnonixservice/values.xml");
            // A missing values file reads as "", so the Contains checks fail quietly until
            // installutil writes the file.
            Func<string> registered = () => File.Exists(values) ? File.ReadAllText(values) : "";
            Assert.True(Dialogs.Until(() => registered().Contains("ImagePath")), "not installed");
            // The quotes around the path appear XML-escaped because the check reads Mono's
            // values.xml.
            Assert.Contains("&quot;" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalnoNixService.exe") + "&quot;", registered());
            // Start type 3 is the service manager's demand start, which matches the Manual mode
            // chosen in the dialog.
            Assert.Contains("<value name=\"Start\"\ntype=\"int\">3</value>", registered());
            Assert.Equal("Manual", Registry.GetValue(Service, "ServiceStartMode", null));
            Assert.Contains("Service installed", setup.Dialogs.Messages);

            // Mono writes a process's copy of a key out within 3 seconds: 010's does not replace
            // installutil's values, and the open window sees the install
            Dialogs.Until(() => false, 4);
            Assert.Contains("ImagePath", registered());
            Assert.Contains("<value name=\"ServiceStartMode\"\ntype=\"string\">Manual</value>", registered());
            // The status label changes only when ServiceStatusUpdate runs, so the test calls it
            // before asserting.
            setup.Invoke("ServiceStatusUpdate");
            Assert.Equal("Service Status: Not Running", ServiceSetup.Field<ToolStripStatusLabel>(setup.Form, "StatusStripService").Text);
            // Calls the module's ServiceUninstall directly rather than through a button.
            Call("ServiceUninstall");

            Assert.True(Dialogs.Until(() => !registered().Contains("ImagePath")), "not uninstalled");
        }

        [Fact]
        public void StartAndStop_RunTheServiceWithLiveStatus()
        {
            Install();
            string job = setup.JobFile("soon");
            // The job is due about 12 seconds after start, so its run falls inside the waits that
            // follow.
            setup.AddJob(job, "Daily", DateTime.Now.AddSeconds(12));
            var form = setup.Form;
            try
            {
                setup.Click("cmdServiceStart_Click");
                // Each poll refreshes the status first. On failure, the message shows the label
                // text and every dialog message.
                Assert.True(Dialogs.Until(() => { setup.Invoke("ServiceStatusUpdate"); return ServiceSetup.Field<ToolStripStatusLabel>(form, "StatusStripService").Text == "Service Status: Running"; }, 30),
                    ServiceSetup.Field<ToolStripStatusLabel>(form, "StatusStripService").Text + string.Join(" | ", setup.Dialogs.Messages));
                Assert.True(ServiceSetup.Field<Button>(form, "cmdServiceStop").Enabled);

                // the service's run of the job shows in the open window: its Last Run and Job
                Assert.Single(setup.Runs(1));
                // SubItems[5] is the Last Run column, which parses as a date only after the
                // refreshed window has picked up the run.
                Assert.True(Dialogs.Until(() => { setup.Invoke("ServiceStatusUpdate"); return DateTime.TryParse(setup.Row(job).SubItems[5].Text, out _); }, 10), "Last Run: " + setup.Row(job).SubItems[5].Text);
                // SubItems[2] is the Job column, which shows the job's file name.
                Assert.Equal("soon.sic", setup.Row(job).SubItems[2].Text);

                setup.Click("cmdServiceStop_Click");

                Assert.True(Dialogs.Until(() => { setup.Invoke("ServiceStatusUpdate"); return ServiceSetup.Field<ToolStripStatusLabel>(form, "StatusStripService").Text == "Service Status: Not Running"; }, 30),
                    ServiceSetup.Field<ToolStripStatusLabel>(form, "StatusStripService").Text);
            }
            finally
            {
                // Runs even when an assertion fails, so the service process never outlives the
                // test.
                ServiceSetup.EndService();
            }
        }

        [Fact]
        public void AddJobFileAndFolder_TheServiceLoadsThemAndABadOneIsRefused()
        {
            Install();
            string job = setup.JobFile("added");
            // preIndex makes a job that asks for index values, which the window must refuse.
            string bad = setup.JobFile("asks", preIndex: true);
            string folder = Path.Combine(setup.Folder, "watched");
            Directory.CreateDirectory(folder);
            string inFolder = setup.JobFile("infolder", folder);

            setup.Dialogs.Answer = FileDialogAnswer.Pick(bad);
            setup.Invoke("AddJobs", false);
            Assert.Contains(setup.Dialogs.Messages, m => m.Contains("This job file is not able to run unattended. The job asks for index values"));

            setup.Dialogs.Answer = FileDialogAnswer.Pick(job);
            setup.Invoke("AddJobs", false);
            setup.Dialogs.Answer = FileDialogAnswer.Pick(inFolder);
            setup.Invoke("AddJobs", true);

            // The refused job is absent, and the list keeps the order in which entries were added.
            Assert.Equal(new[] { job, folder }, ServiceSetup.Field<ListView>(setup.Form, "ListViewJobFiles").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            // The service's own GetJobs must report the same entries in the same order.
            var jobs = (System.Collections.ArrayList)ServiceSetup.Module("GetJobs", "JalnoNixService");
            Assert.Equal(new object[] { job, folder }, jobs.ToArray());
            Assert.Equal(folder, setup.Load("watched").JobPath);
        }

        [Fact]
        public void EditJob_ScheduleArgumentsAndLogLevelReachTheService()
        {
            string job = setup.JobFile("edited");
            // The empty frequency gives the test a job whose schedule the edit below replaces.
            setup.AddJob(job, "", DateTime.Now);
            var form = setup.Form;
            setup.Select(job);
            ServiceSetup.Field<RadioButton>(form, "rbSchedule").Checked = true;
            ServiceSetup.Field<ComboBox>(form, "ddlFrequency").Text = "Weekly";
            // Both pickers get the same value, so the saved start combines the date of one with
            // the time of the other into exactly this DateTime.
            var start = new DateTime(2024, 5, 1, 8, 30, 0);
            ServiceSetup.Field<DateTimePicker>(form, "dtpStartDate").Value = start;
            ServiceSetup.Field<DateTimePicker>(form, "dtpStartTime").Value = start;
            ServiceSetup.Field<TextBox>(form, "txtCmdArguments").Text = "/y:2";
            ServiceSetup.Field<ComboBox>(form, "ddlLogLevel").SelectedItem = LogLevelChoice.For(DiagLevel.Verbose);
            // Any message box that offers a choice, a Yes/No box included, is answered No during
            // the save.
            setup.Dialogs.Choice = DialogResult.No;

            setup.Click("cmdSaveChanges_Click");

            var loaded = setup.Load("edited");
            Assert.False(loaded.FrequencyDaily);
            Assert.Equal("Weekly", loaded.Frequency);
            Assert.Equal(start, loaded.StartTime);
            Assert.Equal("/y:2", loaded.CmdArguments);
            // Reads the log level through the service's ServiceLog, not through the window.
            var level = ServiceSetup.Call(ServiceSetup.Service.GetType("JalnoNixService.ServiceLog"), null, "LevelFor", "edited");
            Assert.Equal(DiagLevel.Verbose, level);
            Assert.Equal(2, Registry.GetValue(Service + @"\edited", "RunState", null));
        }

        [Fact]
        public void PauseAndRestart_WhileTheServiceRuns()
        {
            Install();
            string job = setup.JobFile("paused");
            // The job is due about 15 seconds out, so the pause below lands before its start time.
            setup.AddJob(job, "Daily", DateTime.Now.AddSeconds(15));
            var status = ServiceSetup.Field<ToolStripStatusLabel>(setup.Form, "StatusStripService");
            try
            {
                setup.Click("cmdServiceStart_Click");
                Assert.True(Dialogs.Until(() => { setup.Invoke("ServiceStatusUpdate"); return status.Text == "Service Status: Running"; }, 30), status.Text);
                // The stop and restart handlers act on the selected row, so a row is selected
                // before each of them.
                setup.Select(job);

                setup.Click("cmdStopJob_Click");

                // the service writes the job's key every 6 seconds, and at the start time it reads the pause
                Assert.Empty(setup.Runs(1, 20));
                setup.Invoke("ServiceStatusUpdate");
                // SubItems[0] is the status column.
                Assert.Equal("Paused", setup.Row(job).SubItems[0].Text);

                setup.Select(job);
                setup.Click("cmdRestartJob_Click");

                // and the restart stays through the service's next write
                Dialogs.Until(() => false, 7);
                setup.Invoke("ServiceStatusUpdate");
                Assert.Equal("Scheduled", setup.Row(job).SubItems[0].Text);
            }
            finally
            {
                ServiceSetup.EndService();
            }
        }

        [Fact]
        public void LiveStatus_AJobWhoseProcessEnded_RecordsCompletion()
        {
            string job = setup.JobFile("ended");
            setup.AddJob(job, "Daily", DateTime.Now.AddHours(1));
            // the job's process as the service starts it: another process's child, which that one reaps
            var parent = Process.Start(new ProcessStartInfo("sh", "-c 'sleep 2 >/dev/null & echo $!; wait'") { UseShellExecute = false, RedirectStandardOutput = true });
            string pid = parent.StandardOutput.ReadLine();
            // JobRun and JobPID are the values the service records for a running job. With the
            // sleep still alive, the row must show Running.
            Registry.SetValue(Service + @"\ended", "JobRun", DateTime.Now.ToString());
            Registry.SetValue(Service + @"\ended", "JobPID", pid);
            setup.Invoke("ServiceStatusUpdate");
            Assert.Equal("Running", setup.Row(job).SubItems[0].Text);

            // The shell exits only after the sleep has ended, so the PID is gone before the next
            // refresh.
            parent.WaitForExit();
            setup.Invoke("ServiceStatusUpdate");

            // A refresh that finds the process gone shows Pending, clears JobPID and records
            // JobRunCompleted.
            Assert.Equal("Pending", setup.Row(job).SubItems[0].Text);
            Assert.Equal("", Registry.GetValue(Service + @"\ended", "JobPID", null));
            Assert.NotNull(Registry.GetValue(Service + @"\ended", "JobRunCompleted", null));
        }

        [Fact]
        public void Reorder_AfterTheDropAClickOnTheListGoesOn()
        {
            string first = setup.JobFile("first"), second = setup.JobFile("second");
            setup.AddJob(first, "Daily", DateTime.Now.AddHours(1));
            setup.AddJob(second, "Daily", DateTime.Now.AddHours(1));
            var list = ServiceSetup.Field<ListView>(setup.Form, "ListViewJobFiles");
            string moved = list.Items[1].SubItems[1].Text;
            // item_control is Mono's private ListView child that draws the rows. Presses go to
            // that child because it is the control that takes mouse input.
            var rows = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
            Action<Point> press = at => ServiceSetup.Call(typeof(Control), rows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));

            // the last row is pressed (on Mono's control of the rows), dragged and dropped before the first
            press(new Point(list.Items[1].Bounds.X + 5, list.Items[1].Bounds.Y + 3));
            // Index 0 places the drop before the first row.
            list.InsertionMark.Index = 0;
            // The drag carries the rows that the press above selected.
            setup.Invoke("ListViewJobFiles_DragDrop", list, new DragEventArgs(new DataObject(list.SelectedItems), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
            // then the empty part of the list below the rows is clicked
            press(new Point(5, rows.ClientSize.Height - 5));

            // The last row that was pressed must have moved to the top, even after the click on
            // the empty area.
            Assert.Equal(moved, list.Items[0].SubItems[1].Text);
        }

        [Fact]
        public void Close_WithNoJobSelected_TheWindowCloses()
        {
            // Reading Form loads and shows the window. No row is selected.
            var form = setup.Form;

            form.Close();

            // Closing a modeless form disposes it, so IsDisposed shows that the close was not
            // cancelled. On failure, the message lists any dialog that appeared.
            Assert.True(form.IsDisposed, string.Join(" | ", setup.Dialogs.Messages));
        }

        [Fact]
        public void WebServiceUrl_IsStoredWhereTheServiceReadsIt()
        {
            using (var http = new HttpListener())
            {
                int port = FreePort();
                string url = "http://127.0.0.1:" + port + "/WebJob.asmx";
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                // The listener answers exactly one request with 200. A second request would get no
                // response.
                http.BeginGetContext(r => { var c = http.EndGetContext(r); c.Response.StatusCode = 200; c.Response.Close(); }, null);
                setup.Dialogs.Answer = f =>
                {
                    if (!(f is global::JalnoNixServiceConfig.WebServiceUrl dialog)) return false;
                    ServiceSetup.Field<TextBox>(dialog, "serviceUrl").Text = url;
                    ServiceSetup.Field<NumericUpDown>(dialog, "servicePollingInterval").Value = 30;
                    // its OK opens a message box of its own: clicked after this answer returns
                    dialog.BeginInvoke(new Action(() => ServiceSetup.Field<Button>(dialog, "cmdOk").PerformClick()));
                    return true;
                };

                setup.Click("cmdWebService_Click");

                Assert.Contains("Web service installed", setup.Dialogs.Messages);
                Assert.Equal(url, ServiceSetup.Module("GetWebServiceURL"));
                Assert.Equal(30, Registry.GetValue(Service, "PollingInterval", null));
            }
        }

        [Fact]
        public void Email_TestMailIsSentAndTheSettingsAreWhatTheServiceReads()
        {
            using (var smtp = new SmtpListener())
            {
                // The email form is opened on its own, not from the main window.
                var email = new global::JalnoNixServiceConfig.FormEmail();
                email.Show();
                ServiceSetup.Field<TextBox>(email, "TextServer").Text = "127.0.0.1";
                ServiceSetup.Field<TextBox>(email, "TextPort").Text = smtp.Port.ToString();
                ServiceSetup.Field<TextBox>(email, "TextFrom").Text = "config@example.test";
                ServiceSetup.Field<TextBox>(email, "TextTo").Text = "admin@example.test";
                ServiceSetup.Field<TextBox>(email, "TextSubject").Text = "JalnoNix Service";
                try
                {
                    ServiceSetup.Call(email.GetType(), email, "cmdTest_Click", null, EventArgs.Empty);
                }
                finally
                {
                    // Closed in finally, so a failing test click does not leave the form open for
                    // later tests.
                    email.Close();
                }

                Assert.Contains("Subject: JalnoNix Service", smtp.WaitForMessage());
                Assert.True((bool)ServiceSetup.Module("IsEmailEnabled"));
                // The true argument allows ServiceEmail's non-public constructor. Port is compared
                // as text.
                using (var mail = (IDisposable)Activator.CreateInstance(ServiceSetup.Service.GetType("JalnoNixService.ServiceEmail"), true))
                {
                    Assert.Equal(smtp.Port.ToString(), mail.GetType().GetProperty("Port").GetValue(mail));
                }
            }
        }

        [Fact]
        public void JobLogViewer_ShowsTheLinesTheServiceWrites()
        {
            string job = setup.JobFile("logged");
            setup.AddJob(job, "Daily", DateTime.Now.AddHours(1));
            setup.Select(job);
            setup.Click("cmdViewLog_Click");
            // The viewer is found by its title, which ends with the job's name.
            var viewer = Application.OpenForms.OfType<Form>().First(f => f.Text == "Log - logged");
            try
            {
                // Loading the job through the service is what writes the "loaded" line that the
                // viewer must show.
                setup.Load("logged");

                var box = Dialogs.All(viewer).OfType<TextBox>().First();
                Assert.True(Dialogs.Until(() => box.Text.Contains("Service: Job logged loaded: " + job)), box.Text);
            }
            finally
            {
                viewer.Close();
            }
        }

        /// <summary>
        /// Calls the module's static methods by reflection.
        /// </summary>
        private static object Call(string name, params object[] args) => ServiceSetup.Call(ConfigSetup.ModuleMain, null, name, args);

        private static int FreePort()
        {
            // Binding to port 0 makes the system pick a free port. The port is read and the
            // listener stopped, so the port is free again for the HttpListener.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}

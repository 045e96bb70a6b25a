/*
 * Sets up and drives one scan window the way the program's entry point would, for ScanFormTests.
 * The constructor isolates each run: a fresh folder with out and feeder subfolders,
 * SCANCONTROLS_FEEDER pointing at the feeder, and the ScanControls registry key and the ScanError
 * setting cleared. Dispose closes any window still open and undoes the same changes. Start must
 * come before Caption, Click or Activated, since they all use Form, which Start sets on a separate
 * STA thread running the message loop. Calls into the form and its dialogs are marshalled onto
 * that thread with Invoke, and Assert is the polling wait used throughout.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ScanProcess;
using Simple.FileFunctions;

namespace FrontEnd.Tests.ScanProcessTests
{
    /// <summary>
    /// One run of the scan window as Program.Main sets it up after the licence check: a job file,
    /// a feeder folder for the scanner stand-in, and ScanForm on a UI thread of its own.
    /// </summary>
    internal sealed class ScanRun : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "scan008-" + Guid.NewGuid().ToString("N"));
        private Thread _ui;
        /// <summary>
        /// Form is set on the UI thread inside Start before Application.Run, and read by the test
        /// thread afterwards.
        /// </summary>
        public ScanForm Form;

        public ScanRun()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "out"));
            // Feed writes sheets into feeder/<source> under this folder, and this variable points
            // the scanning side there.
            Environment.SetEnvironmentVariable("SCANCONTROLS_FEEDER", Path.Combine(Dir, "feeder"));
            // This removes whatever earlier runs stored under the key. false means a missing key
            // is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\ScanControls", false);
            Reg32.SetVBSetting("ScanError", "", "");
        }

        public string Out(string name) => Path.Combine(Dir, "out", name);

        /// <summary>Puts sheets into a source; sheet n is (40 + width + n) pixels wide.</summary>
        public void Feed(string source, int sheets, int width = 0)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Dir, "feeder", source)).FullName;
            // Numbering continues after the sheets already there, so two Feed calls of 2 sheets
            // give sheets 1 to 4, 41 to 44 pixels wide.
            var first = Directory.GetFiles(folder).Length;
            for (var n = first + 1; n <= first + sheets; n++)
            {
                // Sheet names are zero-padded to two digits.
                using (var sheet = new Bitmap(40 + width + n, 60)) { sheet.Save(Path.Combine(folder, "sheet" + n.ToString("00") + ".png")); }
            }
        }

        public int InFeeder(string source) => Directory.GetFiles(Path.Combine(Dir, "feeder", source)).Length;

        public string Job(bool showPrompt)
        {
            var file = Path.Combine(Dir, "job.xml");
            // bool.ToString gives True or False, so it is lowered to true or false for the XML.
            File.WriteAllText(file, "<SIMPLE_CONFIG><JALNONIX_JOB><BATCH><STOP_FILE>STOP.txt</STOP_FILE></BATCH><SCAN><SHOW_PROMPT>"
                + showPrompt.ToString().ToLower() + "</SHOW_PROMPT></SCAN><INDEX><FILENAME_SEPARATOR>_</FILENAME_SEPARATOR></INDEX>"
                + "<ADVANCED><FILE_NUMBER_LENGTH>3</FILE_NUMBER_LENGTH></ADVANCED></JALNONIX_JOB></SIMPLE_CONFIG>");
            return file;
        }

        /// <summary>Program.Main's steps from "saveFile configFile flags" up to Application.Run.</summary>
        public void Start(string saveFile, string configFile, string scanFlags)
        {
            Exception failed = null;
            var opened = false;
            _ui = new Thread(() =>
            {
                try
                {
                    // The form is built on the UI thread so that it and its controls belong to
                    // that thread.
                    var form = new ScanForm(null)
                    {
                        ConfigFile = configFile,
                        SaveFile = saveFile,
                        ScanFlags = scanFlags,
                        TopMost = true,
                        LogFile = Reg32.GetVBSetting("ProcessLog", "", "")
                    };
                    // Any l in the flags asks for a log when no ProcessLog setting exists. The log
                    // goes beside the save file, with the type log.
                    if (string.IsNullOrEmpty(form.LogFile) && scanFlags.Contains("l")) { form.LogFile = FileTypes.SetType(saveFile, "log"); }
                    Form = form;
                    // a window that scans and closes at once is gone before a poll could see it
                    form.HandleCreated += (o, e) => opened = true;
                    Application.Run(form);
                }
                catch (Exception ex) { failed = ex; }
            });
            // Windows Forms needs a single-threaded apartment for the window and its dialogs.
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            // This waits for the window handle or a failure while building the form. A failure is
            // rethrown on the test thread so the test sees the real exception.
            Assert(() => failed != null || opened, "the scan window did not open");
            if (failed != null) { throw failed; }
        }

        /// <summary>
        /// True once Application.Run has returned, meaning the window has closed, within ms
        /// milliseconds.
        /// </summary>
        public bool Closed(int ms = 15000) => _ui.Join(ms);

        /// <summary>Waits until the window has been activated and has run its flags.</summary>
        public void Activated()
        {
            // The private _activated field is read through reflection, so its name must match the
            // field in ScanForm.
            var activated = typeof(ScanForm).GetField("_activated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert(() => (bool)activated.GetValue(Form), "the scan window was not activated");
        }

        /// <summary>
        /// Controls belong to the UI thread, so the caption is read through Invoke.
        /// </summary>
        public string Caption => (string)Form.Invoke(new Func<string>(() => Form.Controls.Find("ScanPause", true)[0].Text));

        public void Click(string button)
        {
            Form.Invoke(new Action(() => ((Button)Form.Controls.Find(button, true)[0]).PerformClick()));
        }

        /// <summary>Waits for the stand-in's dialog, sets it up and presses OK.</summary>
        public void Answer(string dialogName, Action<Form> setUp)
        {
            Form dialog = null;
            // The dialog is found by its Name and waited on until visible, so setUp never runs on
            // a dialog that is still opening.
            Assert(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == dialogName)) != null && dialog.Visible, dialogName + " did not show");
            // setUp and the OK click both run on the dialog's own thread.
            dialog.Invoke(new Action(() =>
            {
                setUp(dialog);
                ((Button)dialog.Controls.Find("OK", true)[0]).PerformClick();
            }));
        }

        public static void Assert(Func<bool> condition, string what, int ms = 15000)
        {
            // The condition is checked before each 50 ms sleep, so a true condition returns at
            // once. waited counts sleeps, not elapsed time: with the default 15000 the wait gives
            // up after 301 sleeps plus the time the condition itself takes.
            for (var waited = 0; !condition(); waited += 50)
            {
                if (waited > ms) { throw new TimeoutException(what); }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // Only a window still running needs closing. Close is posted with BeginInvoke because
            // the test thread cannot touch the form directly.
            if (_ui != null && _ui.IsAlive && Form != null)
            {
                // BeginInvoke throws InvalidOperationException once the form has no handle, which
                // means the window is already gone.
                try { Form.BeginInvoke(new Action(() => Form.Close())); } catch (InvalidOperationException) { }
                _ui.Join(10000);
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\ScanControls", false);
            Reg32.SetVBSetting("ScanError", "", "");
            Environment.SetEnvironmentVariable("SCANCONTROLS_FEEDER", null);
            // A file still held open leaves the folder behind rather than failing the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using FrontEnd.Tests.JalnoNixServiceTests;

namespace FrontEnd.Tests.JalnoNixServiceConfigTests
{
    /// <summary>
    /// Answers the program's modal dialogs (message boxes, its own dialogs, the file dialog) from
    /// a timer on the test's thread, and keeps what each message box said.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly HashSet<Form> seen = new HashSet<Form>();
        public readonly List<string> Messages = new List<string>();
        /// <summary>Fills in or answers a dialog of the program; true when it did.</summary>
        public Func<Form, bool> Answer = form => false;
        /// <summary>What a message box with a choice is answered.</summary>
        public DialogResult Choice = DialogResult.OK;

        public Dialogs()
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal || !form.Visible || seen.Contains(form)) continue;
                    seen.Add(form);
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        Messages.Add((string)text.GetValue(form));
                        var buttons = (MessageBoxButtons)form.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                        form.DialogResult = buttons == MessageBoxButtons.OK ? DialogResult.OK
                            : buttons == MessageBoxButtons.YesNo ? (Choice == DialogResult.OK ? DialogResult.Yes : Choice) : Choice;
                        form.Close();
                    }
                    else if (!Answer(form))
                    {
                        seen.Remove(form);
                    }
                }
            };
            timer.Start();
        }

        /// <summary>Lets the program's timers and dialogs run until the condition holds.</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Every control of a form, nested ones included.</summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control nested in All(child)) yield return nested;
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    /// <summary>
    /// 010's main window over a service setup of 002's (jobs, registry), with the dialogs answered.
    /// </summary>
    public class ConfigSetup : ServiceSetup
    {
        public static readonly Assembly Config = typeof(global::JalnoNixServiceConfig.FormMain).Assembly;
        public readonly Dialogs Dialogs = new Dialogs();
        private global::JalnoNixServiceConfig.FormMain form;

        public ConfigSetup()
        {
            // the installer's record of where the program is
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\DefaultFolders", "Install", AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>The main window, loaded as the program opens it.</summary>
        public global::JalnoNixServiceConfig.FormMain Form
        {
            get
            {
                if (form == null)
                {
                    // the program's main window is My.Forms.FormMain: its modules reach it there
                    var forms = Config.GetType("JalnoNixServiceConfig.My.MyProject").GetProperty("Forms", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    form = (global::JalnoNixServiceConfig.FormMain)forms.GetType().GetProperty("FormMain").GetValue(forms);
                    form.Show();
                    Dialogs.Until(() => form.Visible);
                }
                return form;
            }
        }

        public object Invoke(string name, params object[] args) => Call(typeof(global::JalnoNixServiceConfig.FormMain), Form, name, args);

        public void Click(string handler) => Invoke(handler, null, EventArgs.Empty);

        public static Type ModuleMain => Config.GetType("JalnoNixServiceConfig.ModuleMain");

        public ListViewItem Row(string path)
        {
            var items = ServiceSetup.Field<ListView>(Form, "ListViewJobFiles").Items.Cast<ListViewItem>().ToList();
            return items.FirstOrDefault(i => i.SubItems[1].Text == path) ?? throw new InvalidOperationException("not listed: " + path + " in [" + string.Join(", ", items.Select(i => i.SubItems[1].Text)) + "] messages: " + string.Join(" | ", Dialogs.Messages));
        }

        public void Select(string path)
        {
            ServiceSetup.Field<ListView>(Form, "ListViewJobFiles").SelectedItems.Clear();
            Row(path).Selected = true;
        }

        public override void Dispose()
        {
            if (form != null && !form.IsDisposed)
            {
                form.Close();
                form.Dispose();
            }
            // a drop's flag is the process's: the next test's window starts, as a new program does, without it
            ModuleMain.GetField("IsJobListSorted").SetValue(null, false);
            Dialogs.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\JalnoNix", false);
            base.Dispose();
        }
    }
}

namespace FrontEnd.Tests.JalnoNixServiceConfigTests
{
    public static class FileDialogAnswer
    {
        /// <summary>Picks this file in the program's Open dialog.</summary>
        public static Func<Form, bool> Pick(string path)
        {
            return form =>
            {
                if (!(form.GetType().FullName ?? "").Contains("DialogForm")) return false;
                var name = Dialogs.All(form).Where(c => c.GetType() == typeof(ComboBox)).Last();
                name.Text = path;
                Dialogs.All(form).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                return true;
            };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BarcodeConfigurator;
using Microsoft.Win32;
using Neodynamic.WinControls.BarcodeProfessional;

namespace FrontEnd.Tests.Part003
{
    /// <summary>
    /// Drives frmConfigurationForm as a user would: reaches its controls by their field names,
    /// answers the boxes it opens (yes/no warnings, message boxes) from a timer, and cleans the
    /// registry key the warnings write.
    /// </summary>
    internal sealed class DialogDriver : IDisposable
    {
        public const string WarningKey = @"Software\SimpleCoverSheet\BarcodeSettings";

        public readonly BarcodeProfessional Source;
        public readonly frmConfigurationForm Form;
        /// <summary>Captions of the boxes answered, in order.</summary>
        public readonly List<string> Answered = new List<string>();
        private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly Queue<Func<bool>> m_script = new Queue<Func<bool>>();

        public DialogDriver(BarcodeProfessional source)
        {
            Registry.CurrentUser.DeleteSubKeyTree(WarningKey, false);
            Source = source;
            m_timer.Tick += (sender, e) => Step();
            m_timer.Start();
            Form = new frmConfigurationForm(System.Drawing.GraphicsUnit.Millimeter, source);
        }

        public T Get<T>(string field) where T : class
        {
            return Field<T>(Form, field);
        }

        public static T Field<T>(object owner, string field) where T : class
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                    return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public CFixedBarcode Preview { get { return Get<CFixedBarcode>("bpDummyBarcode"); } }

        public void SelectType(Symbology symbology)
        {
            Get<ListBox>("lstBarcodeTypes").SelectedValue = symbology;
            Pump();
        }

        /// <summary>The control of the active type panel that edits the named property.</summary>
        public Control Editor(string propertyName)
        {
            return Get<FlowLayoutPanel>("fpnlBarcodeProperties").Controls.Cast<Control>()
                .Select(section => section.Controls.Find(propertyName, true).FirstOrDefault())
                .First(found => found != null);
        }

        /// <summary>Shows the form modeless, so that the preview paints as the user edits.</summary>
        public void Show()
        {
            Form.Show();
            Pump(300);
        }

        /// <summary>Runs the form as its caller does, with the script queued by Then.</summary>
        public DialogResult ShowDialog()
        {
            return Form.ShowDialog();
        }

        /// <summary>Queues a step; each runs on the timer until it returns true.</summary>
        public DialogDriver Then(Func<bool> step)
        {
            m_script.Enqueue(step);
            return this;
        }

        /// <summary>Queues a step posted to the dialog, so that a box it opens runs its own loop
        /// outside the timer's tick (Mono ticks no timer inside its own handler).</summary>
        public DialogDriver Then(Action step)
        {
            return Then(() => { Form.BeginInvoke(step); return true; });
        }

        /// <summary>Waits for a box other than the dialog, records its caption and answers it.</summary>
        public DialogDriver Answer(Action<Form> answer)
        {
            return Then(() =>
            {
                Form box = OpenBox();
                if (box == null)
                    return false;
                Answered.Add(box.Text);
                box.BeginInvoke(new Action(() => answer(box)));
                return true;
            });
        }

        /// <summary>Clicks the named button of a frmDisableableYesNoBox, with "show again" set.</summary>
        public static Action<Form> Click(string button, bool showAgain)
        {
            return box =>
            {
                Field<CheckBox>(box, "cbShowAgain").Checked = showAgain;
                Field<Button>(box, button).PerformClick();
            };
        }

        private Form OpenBox()
        {
            return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible);
        }

        private void Step()
        {
            // Message boxes are closed as soon as they show; the script answers the rest.
            Form box = OpenBox();
            if (box != null && !(box is frmDisableableYesNoBox))
            {
                Answered.Add(box.Text);
                box.Close();
                return;
            }
            if (m_script.Count > 0 && m_script.Peek()())
                m_script.Dequeue();
        }

        public static void Pump(int milliseconds = 100)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (DateTime.Now < end);
        }

        public void Dispose()
        {
            m_timer.Dispose();
            Form.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(WarningKey, false);
        }
    }
}

/*
 * Shows a borderless "please wait" form on its own UI thread and lets any thread change its text
 * or close it. ShowWindow starts a thread running ShowForm and blocks until that thread has built
 * the window. Close and description updates then go to that thread through Invoke. The three
 * static fields are the only shared state. They are cleared once the form's message loop ends, so
 * the next ShowWindow call starts a fresh thread.
 */
namespace LanleTor
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Represents wait window static controller.
    /// </summary>
    public abstract class CWaitWindow
    {
        private static frmWait ms_Window = null;
        private static bool ms_bLoaded = false;
        private static string ms_sDescription = string.Empty;

        /// <summary>
        /// Creates windows form with single label.
        /// </summary>
        /// <param name="sDescription">Description text to be set in the form.</param>
        public static void ShowWindow(string sDescription)
        {
            ms_sDescription = sDescription;

            if (ms_Window != null)
            {
                // If a fade-out close is under way, this makes the form's FormClosing handler
                // cancel it and fade back in instead of closing.
                ms_Window.CancelClose = true;
            }

            if (!ms_bLoaded)
            {
                Thread oThread = new Thread(new ThreadStart(ShowForm));
                oThread.Start();

                // Polls every 50 ms until ShowForm has assigned ms_Window and created its handle,
                // so SetDescription below has a window to reach.
                while (!ms_bLoaded)
                {
                    Thread.Sleep(50);
                }
            }

            SetDescription();
        }

        /// <summary>
        /// Closes created window.
        /// </summary>
        public static void Close()
        {
            if (ms_Window != null)
            {
                if (ms_Window.InvokeRequired)
                {
                    // Close is being called from a thread other than the form's, so OnClose is run
                    // on the form's thread.
                    frmWait.CloseForm OnClose = new frmWait.CloseForm(CWaitWindow.OnClose);
                    ms_Window.Invoke(OnClose);

                    return;
                }

                OnClose();
            }
        }

        /// <summary>
        /// Gets or sets the text to be displayed in the created window.
        /// </summary>
        public static string Description
        {
            get
            {
                // The text is kept in ms_sDescription, but reading it is asserted to require a
                // live window.
                Trace.Assert(!(ms_Window == null));
                return ms_sDescription;
            }

            set
            {
                ms_sDescription = value;

                if (ms_Window != null)
                {
                    SetDescription();
                }
            }
        }

        private static void ShowForm()
        {
            Trace.Assert(ms_Window == null);

            ms_Window = new frmWait();

            // Goes through the setter so the stored text reaches the label of the new window.
            Description = ms_sDescription;

            // Creates the handle on this thread, so other threads see InvokeRequired and marshal here.
            IntPtr hWnd = ms_Window.Handle;
            ms_bLoaded = true;

            // Blocks this thread until the form closes, which happens only after its fade-out
            // finishes.
            Application.Run(ms_Window);

            ms_Window = null;
            ms_bLoaded = false;
        }

        private static void OnClose()
        {
            Trace.Assert(!(ms_Window == null));

            // Clears any pending cancel so the form's closing handler starts the fade-out rather
            // than reversing it.
            ms_Window.CancelClose = false;
            ms_Window.Close();
        }

        private static void OnSetDescription(string sDescription)
        {
            Trace.Assert(!(ms_Window == null));

            ms_Window.lblDescription.Text = sDescription;
        }

        private static void SetDescription()
        {
            if (ms_Window.lblDescription.InvokeRequired)
            {
                frmWait.SetDescription OnDescr = new frmWait.SetDescription(OnSetDescription);
                ms_Window.Invoke(OnDescr, ms_sDescription);

                return;
            }

            OnSetDescription(ms_sDescription);
        }
    }
}

/*
 * A wait form that fades in and out by stepping Opacity from a thread-pool timer. The first close
 * request is cancelled and starts a fade-out instead. When opacity falls below 0, the form marks
 * itself closed and calls Close again, which then goes through. Setting CancelClose before a close
 * request turns a fade-out back into a fade-in.
 */
namespace LanleTor
{
    using System;
    using System.Windows.Forms;
    using System.Threading;

    /// <summary>
    /// Represents window with single label
    /// </summary>
    public partial class frmWait : Form
    {
        internal delegate void CloseForm();
        internal delegate void SetDescription(string sDescription);
        private delegate void TimerUpdateHandler();

        /// <summary>
        /// The current opacity, stepped by 0.02 per tick. Starting from 0 at a 5 ms period, a
        /// fade-in passes 1 after about 51 ticks.
        /// </summary>
        private double m_dCounts;
        private bool m_bClosing;
        private bool m_bClosed;
        private System.Threading.Timer m_Timer;
        private static int ms_iCount;
        private bool m_bDisposed = false;

        internal bool CancelClose;

        /// <summary>
        /// Constructs window with single label.
        /// </summary>
        public frmWait()
        {
            InitializeComponent();

            this.Disposed += new EventHandler(frmWait_Disposed);
        }

        private void frmWait_Disposed(object sender, EventArgs e)
        {
            m_bDisposed = true;
        }

        private void frmWait_Shown(object sender, EventArgs e)
        {
            StartTimer();
        }

        private void TimerElapsed(object state)
        {
            // Timer callbacks can still arrive after the form is disposed, and Invoke on a
            // disposed form would fail.
            if (m_bDisposed || this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                TimerUpdateHandler OnUpdate = new TimerUpdateHandler(OnTimerUpdate);
                this.Invoke(OnUpdate);

                return;
            }

            OnTimerUpdate();
        }

        private void OnTimerUpdate()
        {
            // While closing, opacity steps down instead of up.
            if (m_bClosing)
            {
                m_dCounts = m_dCounts - 0.02;

                if (m_dCounts < 0)
                {
                    StopTimer();

                    m_bClosed = true;
                    // m_bClosed is set first so that FormClosing lets this Close call through.
                    Close();
                }

                this.Opacity = m_dCounts;

                return;
            }

            m_dCounts = m_dCounts + 0.02;

            if (m_dCounts > 1)
            {
                StopTimer();
            }

            ms_iCount++;
            m_bClosed = false;
            this.Opacity = m_dCounts;
        }

        private void frmWait_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_bClosed)
            {
                e.Cancel = true;
                m_bClosing = true;

                StartTimer();
            }

            // A ShowWindow call during fade-out overrides the close: the flag is reset and the
            // timer fades the form back in.
            if (CancelClose)
            {
                e.Cancel = true;
                m_bClosing = false;
                CancelClose = false;
                StartTimer();
            }
        }

        private void StartTimer()
        {
            // Only one timer runs at a time. A fade-in still in progress keeps its timer, and
            // m_bClosing just reverses the direction.
            if (m_Timer == null)
            {
                m_Timer = new System.Threading.Timer(new TimerCallback(TimerElapsed));
                m_Timer.Change(0, 5);
            }
        }

        private void StopTimer()
        {
            if (m_Timer != null)
            {
                m_Timer.Change(-1, -1);
                m_Timer.Dispose();
                m_Timer = null;
            }
        }
    }
}

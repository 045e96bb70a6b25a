using System;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.Diagnostics;

namespace LanleTor
{
	/// <summary>
	/// Class represents wrapper over 'status bar' object with features to clean
	/// it after some time expires.
	/// </summary>
	public class CSmartStatusBar
	{
		//	
		//	Constants
		//	
		/// <summary>
		/// Default clean interval in milliseconds.
		/// </summary>
		public const int DEFAULT_TIME_INTERVAL = 1000;


		//	
		//	Private
		//	
		private System.Windows.Forms.StatusBar m_StatusBar;
		/// <summary>
		/// Exactly one of m_StatusBar and m_Panel is set, fixed by which constructor ran.
		/// </summary>
		private System.Windows.Forms.StatusBarPanel m_Panel;

		//	Timer
		private System.Timers.Timer	m_Timer;

		//	String to set after the status bar being cleaned up.
		private string m_sDefaultText = string.Empty;


		//	
		//	Constructors
		//	
		public CSmartStatusBar(System.Windows.Forms.StatusBar StatusBar)
		{
			Trace.Assert(StatusBar != null);

			m_StatusBar = StatusBar;

			m_Timer = new System.Timers.Timer();
			// System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler passes
			// the text reset to the control's thread.
			m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(m_Timer_Elapsed);
		}
		//	
		public CSmartStatusBar(System.Windows.Forms.StatusBarPanel Panel)
		{
			Trace.Assert(Panel != null);

			m_Panel = Panel;

			m_Timer = new System.Timers.Timer();
			m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(m_Timer_Elapsed);
		}
		//	
		//	Public API
		//	
		public string DefaultText
		{
			get
			{
				return m_sDefaultText;
			}
			set
			{
				if (m_sDefaultText == value) return;
				
				m_sDefaultText = value;
			}
		}
		//	
		/// <summary>
		/// Sets the test in the stutus bar.
		/// </summary>
		/// <param name="sText">
		/// Text string to set.
		/// </param>
		/// <param name="iInterval">
		/// Number of milliseconds to display the text.
		/// </param>
		public void SetText(string sText, int iInterval)
		{
			// Cancels the pending reset, so new text gets a full fresh interval.
			StopTimer();

			if (m_StatusBar != null)
			{
				m_StatusBar.Text = sText;
			}
			else if (m_Panel != null)
			{
				m_Panel.Text = sText;
			}
			else
			{
				Trace.Assert(false, "Unknown control expected.");
			}

			// iInterval must be positive: Timer.Interval throws ArgumentException for zero or
			// less, after the text is already set.
			StartTimer(iInterval);
		}
		//	
		/// <summary>
		/// Stops timer.
		/// </summary>
		public void StopTimer()
		{
			System.Timers.Timer tTimer = m_Timer;
			
			// Locks on the timer so that stops and starts from the UI thread and the Elapsed
			// thread do not interleave.
			Monitor.Enter(tTimer);
			
			try
			{
				m_Timer.Enabled = false;
			}
			finally
			{
				Monitor.Exit(tTimer);
			}
		}


		//	
		//	Private members
		//	
		private void StartTimer(int iInterval)
		{
			StopTimer();

			System.Timers.Timer tTimer = m_Timer;
			
			Monitor.Enter(tTimer);
			
			try
			{
				m_Timer.Interval = iInterval;
				m_Timer.Enabled = true;
			}
			finally
			{
				Monitor.Exit(tTimer);
			}
		}
		//	
		//	Interface handlers
		//	
		private void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Disabling makes the timer one-shot, so each SetText restores DefaultText only once.
			StopTimer();

			Control ctlOwner = (m_StatusBar != null) ? (Control)m_StatusBar : ((m_Panel != null) ? m_Panel.Parent : null);
			if (ctlOwner != null && ctlOwner.InvokeRequired)
			{
				ctlOwner.BeginInvoke(new System.Timers.ElapsedEventHandler(m_Timer_Elapsed), new object[] { sender, e });
				return;
			}

			if (m_StatusBar != null)
			{
				m_StatusBar.Text =  m_sDefaultText;
			}
			else if (m_Panel != null)
			{
				m_Panel.Text =  m_sDefaultText;
			}
			else
			{
				Trace.Assert(false, "Unknown control expected.");
			}
		}
	}
}

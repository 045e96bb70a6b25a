using System;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;


namespace LanleTor
{
	/// <summary>
	/// Class represents common question box.
	/// Designed to ask user same questions during exporting in order to
	/// <br>avoid direct SHOW questions</br>
	/// </summary>
	public class CQuestionBox
	{

		//	
		//	Private
		//	
		private bool m_bDontAsk = false;

		/// <summary>
		/// Returned by Show, with no dialog, once DontAsk is true.
		/// </summary>
		private DialogResult m_DefaultResult = DialogResult.Yes;

		private bool m_bUseResource = true;


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="bUseResource">
		/// If TRUE show message using resource file for internationalization,
		/// else use actual value of 'sMessage' parameter under 'Show' method.
		/// </param>
		public CQuestionBox(bool bUseResource)
		{
			// When false, Show treats its message as final text and ignores any arguments.
			m_bUseResource = bUseResource;
		}
		//	
		//	Public
		//	
		public bool DontAsk
		{
			get
			{
				return m_bDontAsk;
			}
			set
			{
				if (m_bDontAsk == value) return;

				m_bDontAsk = value;
			}
		}
		public DialogResult DefaultResult
		{
			get
			{
				return m_DefaultResult;
			}
			set
			{
				if (m_DefaultResult == value) return;

				m_DefaultResult = value;
			}
		}
		//	
		/// <summary>
		/// Method represents YesNoCancel user dialog box. After that
		/// the '<see cref="CQuestionBox.DontAsk"/>' property could be checked.
		/// </summary>
		/// <param name="sMessage">
		/// Text of message to show.
		/// </param>
		/// <returns>
		/// Returns appropriate result: 
		/// <br><see cref="DialogResult.Yes"/> or <see cref="DialogResult.No"/> or 
		/// <see cref="DialogResult.Cancel"/></br>
		/// </returns>
		public DialogResult Show(string sMessage)
		{
			return this.Show(sMessage, null);
		}

		public DialogResult Show(string sMessage, params string[] sArgs)
		{
			// Once the user ticks the box, every later call returns DefaultResult silently until
			// DontAsk is reset to false.
			if (m_bDontAsk == true)
				return m_DefaultResult;

			frmQuestion Question = new frmQuestion();
			string sQuestionText = string.Empty;

			if(!m_bUseResource)
				sQuestionText = sMessage;
			else
			{
				// Strings come from the assembly that called this method, under base name
				// "Name.Name": assembly "App" reads resources "App.App".
				ResourceManager ResMan = GetResManager(Assembly.GetCallingAssembly());
				sQuestionText = ParseMessage(ResMan, sMessage, sArgs);
			}

			Question.Text = GetDefCaption();
			Question.lblText.Text = sQuestionText;

			DialogResult dlgResult = Question.ShowDialog();

			// Read whichever button closed the dialog, Cancel included.
			m_bDontAsk = Question.chkDontAsk.Checked;

			return dlgResult;
		}

		//	
		//	Private
		//	
		private ResourceManager GetResManager(Assembly CallingAssembly)
		{
			AssemblyName AssmName = CallingAssembly.GetName();
			string sResourceName = AssmName.Name + "." + AssmName.Name;

			return new ResourceManager(sResourceName, CallingAssembly);
		}
		//	
		private string GetDefCaption()
		{
			return System.Windows.Forms.Application.ProductName;
		}
		//	
		private string ParseMessage(ResourceManager ResMan, string sMsgID, params  string[] sArgs)
		{
			Trace.Assert(ResMan != null);
			Trace.Assert(sMsgID != null);

			CultureInfo culture = CultureInfo.CurrentCulture;

			string sMessage = ResMan.GetString(sMsgID, culture);
			// An unknown ID is shown as the ID text itself, without formatting.
			if(sMessage == null)
				return sMsgID;

			FormatString(ref sMessage);

			// Format runs even with no arguments, so literal braces in a resource string must be
			// doubled.
			if(sArgs != null)
				return string.Format(sMessage, sArgs);

			return string.Format(sMessage);
		}
		//	
		// Do not apply tab and escape formatting if string contains
		//	something like Path: "c:\abc.txt"
		private void FormatString(ref string sMessage)
		{
			// Order matters: backslash-n and backslash-t become a real newline and tab first, then
			// doubled backslashes collapse. "a\\nb" ends as "a\", a newline, then "b".
			sMessage = sMessage.Replace("\\n", "\n");
			sMessage = sMessage.Replace("\\t", "\t");
			sMessage = sMessage.Replace("\\\\", "\\");
		}
	}
}

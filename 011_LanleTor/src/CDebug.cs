using System;
using System.Windows.Forms;
using System.Resources;


namespace LanleTor
{
	/// <summary>
	/// Class represents common debug object.
	/// </summary>
	public class CDebug
	{
		//	
		//	Private
		//	
		private ResourceManager m_ResourceManager;

		/// <summary>
		/// Static: all CDebug instances share one caption, and every constructor overwrites it with
		/// ProductName.
		/// </summary>
		private static string m_sAppCaption;

		/// <summary>
		/// Defaults to the shared global log; the Log setter redirects this instance only.
		/// </summary>
		private CLogEx m_Log = CGlobalObjects.Log;


		//	
		//	Construction
		//	
		public CDebug()
		{
			// This instance has no resource manager until SetResource is called, and RaiseWarning
			// and ShowWarningMessage depend on it.
			m_sAppCaption = System.Windows.Forms.Application.ProductName;
		}
		//	
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sResourceName">
		/// Recource or project of the application to debug.
		/// </param>
		/// <param name="objAssembly">
		/// Object of assembly class.
		/// </param>
		public CDebug(string sResourceName, System.Reflection.Assembly objAssembly)
		{
			SetResource(sResourceName, objAssembly);

			//	Application caption
			m_sAppCaption = System.Windows.Forms.Application.ProductName;
		}

		//	
		//	Public
		//	
		/// <summary>
		/// Sets current resource for output error messages via dialogs.
		/// </summary>
		/// <param name="sResourceName">
		/// Name of the resource to set.
		/// </param>
		/// <param name="objAssembly">
		/// Assembly to search for the resource.
		/// </param>
		public void SetResource(string sResourceName, System.Reflection.Assembly objAssembly)
		{
			//	Create resource manager
			m_ResourceManager = new ResourceManager(sResourceName, objAssembly);
			// Key lookups in this manager ignore case.
			m_ResourceManager.IgnoreCase = true;
		}


		public CLogEx Log
		{
			set
			{
				m_Log = value;
			}
		}

		public string AppCaption
		{
			get
			{
				return m_sAppCaption;
			}
			set
			{
				m_sAppCaption = value;
			}
		}
		/// <summary>
		/// Raises warning exception. Warning should use localized message resources.
		/// Supports string message format (0, 1 etc. formatter). The exception contain 
		/// a string parameter to modify the <see cref="MessageBox"/> captin text.
		/// </summary>
		/// <param name="sErrConst">
		/// Identifier of message in resource file.
		/// </param>
		/// <param name="args">
		/// Collection of formatter parameters.
		/// </param>
		public void RaiseWarning(string sErrConst, params object[] args)
		{
			string sMessage = LoadResStringExt(sErrConst, args);

			//	Log warning
			m_Log.Write("Warning! : " + sMessage);

			//	Raise warning exception
			throw new CWarning(LoadResStringExt(sErrConst, args));
		}
		/// <summary>
		/// Raises localized message box. Supports also string format with parameters - like
		/// 0, 1 and etc.
		/// </summary>
		/// <param name="sMessageConstant">
		/// Identifier of message in resource file.
		/// </param>
		/// <param name="args">
		/// Collection of formatter parameters.
		/// </param>
		public void ShowWarningMessage(string sMessageConstant, params object[] args)
		{
			string sMessage = LoadResStringExt(sMessageConstant, args);
			CMessages.ShowWarningMessage(sMessage);

			m_Log.Write("Warning Message! :" + sMessage);
		}

		//	
		//	Private
		//	
		private string LoadResStringExt(string sErrConst, params object[] args)
		{
			// The key must exist: a null result from GetString makes ParseString throw
			// NullReferenceException.
			string sString = m_ResourceManager.GetString(sErrConst);
			//	
			//	Format message.
			ParseString(ref sString);

			// Arguments are objects here, not strings. Format always runs, so literal braces in
			// resources must be doubled.
			string sResult = string.Format(sString, args);

			return sResult;
		}
		//	
		private void ParseString(ref string sMessage)
		{
			// Newline and tab escapes are expanded before doubled backslashes collapse to one.
			sMessage = sMessage.Replace("\\n", "\n");
			sMessage = sMessage.Replace("\\t", "\t");
			sMessage = sMessage.Replace("\\\\", "\\");
		}
	}
}

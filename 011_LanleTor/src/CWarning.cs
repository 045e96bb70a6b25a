using System;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization;


namespace LanleTor
{
	/// <summary>
	/// Class represents warning exception. Class is flexible for use.
	/// <br>Warnings raises by high-level methods in order to indicate that 
	/// sequence of actions was broken due to ordinary conditions.</br>
	/// </summary>
	/// <example>
	/// If we need for example to download file from FTP server and file on 
	/// <br>the server did not exist we can raise warning not bad exception</br>
	/// </example>
	[Serializable()]
	public class CWarning : System.Exception
	{
		//	
		//	Private
		//	
		private string m_sMessage = string.Empty;		//	Message for output

		private string m_sMessageID = string.Empty;	//	Identifier of message

		private string m_sCaption = string.Empty;		//	Caption of the message box

		/// <summary>
		/// Set by ParseMessage. It must be known before GetDefCaption builds the caption.
		/// </summary>
		private bool m_bResourceFound = false;


		//	
		//	Construction
		//	
		private CWarning()
		{
		}
		//	
		/// <summary>
		/// Constructor. Normal constructor for warning exception.
		/// </summary>
		/// <param name="sWarningID">
		/// The ID of message.
		/// </param>
		public CWarning(string sWarningID)
		{
			m_sMessageID = sWarningID;

			//	Get Resource Manager
			ResourceManager ResMan = GetResManager(Assembly.GetCallingAssembly());
			// ParseMessage must run before GetDefCaption, because the caption depends on
			// m_bResourceFound. Strings come from the constructing assembly under base name
			// "Name.Name".
			m_sMessage = ParseMessage(ResMan, sWarningID, null);

			m_sCaption = m_sCaption = GetDefCaption(sWarningID);
		}
		//	
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sWarningID">
		/// The identifier of message, used to get message text from resources.
		/// </param>
		/// <param name="sArgs">
		/// The set of parameters, used to format message text.
		/// </param>
		public CWarning(string sWarningID, params string[] sArgs)
		{
			//	
			//	Store base params
			m_sMessageID = sWarningID;

			//	Get Resource Manager
			ResourceManager ResMan = GetResManager(Assembly.GetCallingAssembly());
			// The same order as the one-argument constructor: parse first, then the caption.
			m_sMessage = ParseMessage(ResMan, sWarningID, sArgs);
			//	
			//	Set MessageBox caption
			m_sCaption = GetDefCaption(sWarningID);
		}


		//	
		//	Public Properties
		//	
		public override string Message
		{
			// Overrides Exception.Message, so handlers that show ex.Message get the localized,
			// formatted text.
			get
			{
				return m_sMessage;
			}
		}
		public string MessageID
		{
			get
			{
				return m_sMessageID;
			}
		}
		public string Caption
		{
			get
			{
				return m_sCaption;
			}
			set
			{
				if (m_sCaption == value) return;

				m_sCaption = value;
			}
		}

		#region SERIALIZATION
		
		protected CWarning(SerializationInfo info, StreamingContext context) : 
										base(info, context)
		{
		}
		
		#endregion

		//	
		//	Private
		//	
		/// <summary>
		/// Formats message text.
		/// </summary>
		/// Note: Do not use escape or TAB format if path contains
		//	following sequences e.g. : sdf\\terf\\
		/// sdf\\nddffds\\ersrewr
		private void FormatString(ref string sMessage)
		{
			sMessage = sMessage.Replace("\\n", "\n");
			sMessage = sMessage.Replace("\\t", "\t");
			sMessage = sMessage.Replace("\\\\", "\\");
		}
		//	
		private ResourceManager GetResManager(Assembly CallingAssembly)
		{
			AssemblyName AssmName = CallingAssembly.GetName();
			string sResourceName = AssmName.Name + "." + AssmName.Name;

			return new ResourceManager(sResourceName, CallingAssembly);
		}
		//	
		private string GetDefCaption(string sMsgID)
		{
			// ID "ERR_X" found in product "Tool" gives "Tool. [ERR_X]". A missing ID gives "Tool.
			// [UNDEFINDED_ID]".
			if(m_bResourceFound)
				return System.Windows.Forms.Application.ProductName + ". [" + sMsgID + "]";
			else
				return System.Windows.Forms.Application.ProductName + ". [UNDEFINDED_ID]";
		}
		//	
		private string ParseMessage(ResourceManager ResMan, string sMsgID, params string[] sArgs)
		{
			Trace.Assert(ResMan != null);
			Trace.Assert(sMsgID != null);

			CultureInfo culture = CultureInfo.CurrentCulture;
			string sMessage = string.Empty;

			//	
			//	If there is no such resource, the message resource ID is used
			//	as a message text, filled with the arguments.
			try
			{
				// GetString throws when no resource set matches the base name. That case and a
				// missing key both fall back to the ID as text.
				sMessage = ResMan.GetString(sMsgID, culture);
			}
			catch
			{
				m_bResourceFound = false;
				return sArgs != null ? string.Format(sMsgID, sArgs) : sMsgID;
			}
			if (sMessage == null)
			{
				m_bResourceFound = false;
				return sArgs != null ? string.Format(sMsgID, sArgs) : sMsgID;
			}
			m_bResourceFound = true;
			//	
			//	Format the value.
			FormatString(ref sMessage);

			// Format runs even without arguments, so literal braces in resources must be doubled.
			if (sArgs != null)
				return string.Format(sMessage, sArgs);

			return string.Format(sMessage);
		}
	}
}

using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Diagnostics;

namespace LanleTor
{
	/// <summary>
	/// Class represents aux resource helper class.
	/// </summary>
	public class CResource
	{
		//	
		//	Private
		//	
		private ResourceManager m_ResMan;


		//	Constructors
		//	
		public CResource(Assembly CallingAssembly)
		{
			// The resource set is resolved once per instance from the given assembly, under base
			// name "Name.Name".
			m_ResMan = GetResManager(CallingAssembly);
		}
		//	
		//	Deprecated
		//	
		public string SetResourceAssembly(string sResourceID)
		{
			// Only looks the string up. No assembly is changed.
			return GetString(sResourceID, null);
		}

		//	
		/// <summary>
		/// Gets string by ID from assembly resources.
		/// </summary>
		public string GetString(string sResourceID)
		{
			return GetString(sResourceID, null);
		}

		//	
		/// <summary>
		/// Gets string by ID from assembly resources.
		/// </summary>
		/// <param name="sResourceID">
		/// Resource ID.
		/// </param>
		/// <param name="sArgs">
		/// Collection of message-parameters.
		/// </param>
		/// <returns>
		/// Return formatted by params string.
		/// </returns>
		public string GetString(string sResourceID, params string[] sArgs)
		{
			// Same result as the CQuestionBox lookup: a missing key returns the ID itself instead
			// of null.
			return ParseMessage(m_ResMan, sResourceID, sArgs);
		}

		/// <summary>
		/// Formats message text.
		/// </summary>
		/// Note: Do not use escape or TAB format if path contains
		//	following sequences e.g. : sdf\\terf\\
		/// sdf\\nddffds\\ersrewr
		private void FormatString(ref string sMessage)
		{
			// Newline and tab escapes are expanded before doubled backslashes collapse to one.
			sMessage = sMessage.Replace("\\n", "\n");
			sMessage = sMessage.Replace("\\t", "\t");
			sMessage = sMessage.Replace("\\\\", "\\");
		}
		/// <param name="CallingAssembly">
		/// Assembly to get resource from.
		/// </param>
		private ResourceManager GetResManager(Assembly CallingAssembly)
		{
			AssemblyName AssmName = CallingAssembly.GetName();
			string sResourceName = AssmName.Name + "." + AssmName.Name;

			return new ResourceManager(sResourceName, CallingAssembly);
		}
		//	
		private string ParseMessage(ResourceManager ResMan, string sMsgID, 
									 params string[] sArgs)
		{
			Trace.Assert(ResMan != null);
			Trace.Assert(sMsgID != null);

			CultureInfo culture = CultureInfo.CurrentCulture;

			string sMessage = ResMan.GetString(sMsgID, culture);
			if (sMessage == null)
			{
				return sMsgID;
			}
			//	
			//	Format the value.
			FormatString(ref sMessage);

			// sArgs is null when GetString(id) is used. Format still runs, so literal braces in
			// resources must be doubled.
			if (sArgs != null)
				return string.Format(sMessage, sArgs);

			return string.Format(sMessage);
		}
	}
}

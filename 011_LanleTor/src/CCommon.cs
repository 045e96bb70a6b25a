using System;
using System.Threading;
using System.Windows.Forms;

namespace LanleTor
{
	/// <summary>
	/// Helper class.
	/// </summary>
	public abstract class CCommon
	{
		private static bool m_bIsClosed = false;

		/// <summary>
		/// Add backslash to the <see cref="System.String"/> parameter.
		/// </summary>
		/// <param name="sFolderPath">
		/// String to modify.
		/// </param>
		public static void AddBackSlash(ref string sFolderPath)
		{
			if (sFolderPath == null) return;
			
			if (sFolderPath.Length > 0)
				if (sFolderPath[sFolderPath.Length - 1]!= '\\')
					sFolderPath = sFolderPath + @"\";
		}

		public static void Pause(int iTimeInterval)
		{
			Pause(iTimeInterval, false);
		}
		public static void Pause(int iTimeInterval, bool bRaiseDoEvents)
		{
			int iInterval = 50;
			// Sleeps in 50 ms steps, so the pause rounds up to a multiple of 50: 120 gives 150 ms.
			// Zero or a negative value returns at once.
			for (int i = 0; i < iTimeInterval; i += iInterval)
			{
				Thread.Sleep(iInterval);

				// Setting IsClosed ends any running Pause within one 50 ms step.
				if (m_bIsClosed == true)
					return;

				if(bRaiseDoEvents)
					Application.DoEvents();
			}
		}


		//	Public Static Properties
		//	
		public static bool IsClosed
		{
			get
			{
				return m_bIsClosed;
			}
			set
			{
				m_bIsClosed = value;
			}
		}
	}
}

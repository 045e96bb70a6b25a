using System.Threading;
using System.Diagnostics;

namespace LanleTor
{
	/// <summary>
	/// Thread helper class.
	/// </summary>
	public abstract class CThreading
	{
		//	
		//	Public
		//	
		/// <summary>
		/// Sets the name of current thread if possible and returns TRUE. If the
		/// name of current tread cannot be set returns FALSE.
		/// </summary>
		/// <param name="sThreadName">Name to set.</param>
		public static bool SetCurrentThreadName(string sThreadName)
		{
			System.Diagnostics.Debug.WriteLine("Thread name - " + System.Threading.Thread.CurrentThread.Name);

			// A thread name can be assigned only once, and a second assignment throws
			// InvalidOperationException. Only unnamed threads are therefore named here.
			if (System.Threading.Thread.CurrentThread.Name == null)
			{
				System.Threading.Thread.CurrentThread.Name = sThreadName;

				CGlobalObjects.Log.WriteDebug("Current thread name set to - " + System.Threading.Thread.CurrentThread.Name);

				return true;
			}
			else
			{
				CGlobalObjects.Log.WriteDebug("Cannot set current thread name. Thread name - " + System.Threading.Thread.CurrentThread.Name);
				
				// False means the thread already had a name, and that name is kept.
				return false;
			}
		}

		/// <summary>
		/// Writes current thread name to log-file using <see cref="CGlobalObjects.Log"/> object.
		/// </summary>
		public static void ThreadNameToLog()
		{
			CGlobalObjects.Log.WriteDebug("Current thread name is - " + System.Threading.Thread.CurrentThread.Name);
		}
	}
}//	end of namespace

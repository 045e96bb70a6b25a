/*
 * Queries, starts and stops a Windows service by name through ServiceController, logging each step
 * to the shared CGlobalObjects.Log. The two query methods swallow any exception and return a
 * fallback value, while start and stop log the exception and rethrow it. Before sending a command,
 * both first wait out any pending transition with WaitForConcreteStatus. That method polls every
 * 50 ms until the service is Running or Stopped, so the command is only sent from a settled state.
 */
using System;
using System.ServiceProcess;
using System.Threading;


namespace LanleTor
{
	/// <summary>
	/// Class helper for <see cref="System.ServiceProcess.ServiceController"/> class.
	/// </summary>
	public abstract class CServices
	{
		/// <summary>
		/// Gets current service state.
		/// </summary>
		public static string GetServiceState(string sServiceName)
		{
			// Any exception raised while the service's status is read gives the fixed text instead
			// of propagating.
			try
			{
				ServiceController srvController = new ServiceController(sServiceName);
				
				return srvController.Status.ToString();
			}
			catch (System.Exception)
			{
				return "Unknown status";
			}
		}
		/// <summary>
		/// Checks whether the service is running?
		/// </summary>
		public static bool IsServiceRunning(string sServiceName)
		{
			// Both a failure to read the status and any status other than Running give false.
			try
			{
				ServiceController srvController = new ServiceController(sServiceName);
				//	
				if (srvController.Status == ServiceControllerStatus.Running)
					return true;
				else
					return false;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Starts specified service and returns after it opens and assigns port. 
		/// </summary>
		public static void StartService(string sServiceName)
		{
			try
			{
				ServiceController srvContr = new ServiceController(sServiceName);

				CGlobalObjects.Log.WriteDebug("Service status " + srvContr.Status.ToString());	
				if (srvContr.Status == ServiceControllerStatus.Running)
					return;
				//	
				if (srvContr.Status != ServiceControllerStatus.Stopped)
				{
					// A pending state such as StartPending is waited out for up to 60 seconds. If
					// the service settles on Running, the check below returns without starting it.
					CGlobalObjects.Log.WriteDebug("Waiting for running or stopped status...");
					WaitForConcreteStatus(srvContr, 60);
					CGlobalObjects.Log.WriteDebug("Current status - " + srvContr.Status.ToString());
				}

				if (srvContr.Status == ServiceControllerStatus.Running)
					return;

				CGlobalObjects.Log.WriteDebug("Starting service...");
				srvContr.Start();

				CGlobalObjects.Log.WriteDebug("Waiting for concrete status...");
				// Refresh drops the cached status, so the wait reads the service's state after the
				// start request.
				srvContr.Refresh();
				// The wait returns on Stopped as well as Running, so a service that stops again
				// right after starting ends this method without an exception.
				WaitForConcreteStatus(srvContr, 60);
				CGlobalObjects.Log.WriteDebug("Current status - " + srvContr.Status.ToString());
			}
			catch (Exception e)
			{
				CGlobalObjects.Log.WriteError(e);
				// The caller still gets the exception after it has been logged.
				throw e;
			}
		}
		/// <summary>
		/// Stops specified service and returns after it vanish.
		/// </summary>
		public static void StopService(string sServiceName)
		{
			try
			{
				ServiceController srvContr = new ServiceController(sServiceName);
				CGlobalObjects.Log.WriteDebug("Service status " + srvContr.Status.ToString());

				if (srvContr.Status == ServiceControllerStatus.Stopped)
					return;
				//	
				if (srvContr.Status != ServiceControllerStatus.Running)
				{
					CGlobalObjects.Log.WriteDebug("Waiting for running or stopped status...");
					WaitForConcreteStatus(srvContr, 60);
					CGlobalObjects.Log.WriteDebug("Current status - " + srvContr.Status.ToString());
				}

				if (srvContr.Status == ServiceControllerStatus.Stopped)
					return;

				CGlobalObjects.Log.WriteDebug("Stopping service...");
				srvContr.Stop();

				CGlobalObjects.Log.WriteDebug("Waiting for stopped status...");
				srvContr.Refresh();
				// Unlike start, stopping waits only for Stopped, using the library wait. That wait
				// throws a timeout exception after 60 seconds, which the catch below logs and
				// rethrows.
				srvContr.WaitForStatus(ServiceControllerStatus.Stopped, new System.TimeSpan(0, 0, 60));
				CGlobalObjects.Log.WriteDebug("Service stopped.");
			}
			catch (Exception e)
			{
				CGlobalObjects.Log.WriteError(e);
				throw e;
			}
		}
		/// <summary>
		/// Waits a concrete status.
		/// </summary>
		/// <param name="srvContr">
		/// Controller of the service
		/// </param>
		/// <param name="iTimeout">
		/// Timeout in seconds
		/// </param>
		/// <returns>
		/// Returns the status.
		/// </returns>
		private static ServiceControllerStatus WaitForConcreteStatus(ServiceController srvContr, int iTimeout)
		{

			// The timeout is turned from seconds into milliseconds, and each pass adds 50 ms, so
			// 60 seconds allows at most 1,200 polls. Only the sleeps are counted, not the time
			// spent in Refresh.
			iTimeout = iTimeout * 1000;
			for (int i = 0; i < iTimeout; i += 50)
			{
				if (srvContr.Status == ServiceControllerStatus.Running || 
					 srvContr.Status == ServiceControllerStatus.Stopped)
				{
					return srvContr.Status;
				}
				//	
				Thread.Sleep(50);
				srvContr.Refresh();
			}

			// When the timeout runs out, the warning gets the timeout in seconds as its format
			// argument, for example "60".
			throw new CWarning(Properties.Resources.ERR_SVC_CANNOT_GET_STATUS, (iTimeout/1000).ToString());
		}
	}
}

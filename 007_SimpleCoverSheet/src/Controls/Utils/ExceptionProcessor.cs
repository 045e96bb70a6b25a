/*
 * Shows an exception to the user and logs it. Application exceptions show just their message and
 * log only their inner exception, if any; other exceptions show a localized header, message and
 * stack trace, and are logged whole.
 */
using System;

using SimpleCoverSheetShared.Log;

using SimpleCoversheet.Controls.Localization;

namespace SimpleCoversheet.Controls.Utils
{
	public static class ExceptionProcessor
	{
		public static void Process(Exception exception)
		{
			if (exception is ApplicationException applicationException)
			{
				ProcessApplicationException(applicationException);

				return;
			}

			SCSLog.ShowError(string.Format("{0}\r\n\r\n{1}\r\n\r\n{2}", 
				ControlsLocalizer.App_UnhandledException,
				exception.Message, 
				exception.StackTrace));
			WriteException(exception);
		}

		private static void ProcessApplicationException(ApplicationException exception)
		{
			SCSLog.ShowError(exception.Message);

			if (exception.InnerException != null)
			{
				WriteException(exception.InnerException);
			}
		}

		private static void WriteException(Exception exception)
		{
			// A failed log write is shown to the user instead of being rethrown, so reporting one
			// error never raises another.
			try
			{
				SCSLog.WriteError(exception);
			}
			catch (ApplicationException ex)
			{
				SCSLog.ShowError(ex.Message);
			}
			catch (Exception)
			{
				SCSLog.ShowError(ControlsLocalizer.Common_UnableToWriteToLog);
			}
		}
	}
}

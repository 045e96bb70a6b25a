/*
 * Shows message boxes for information, warnings, errors and yes/no questions. Every overload
 * except the question form ends in ShowMessage, which writes the text to the global log at Debug
 * detail. ShowMessage drops the message when the process is not user-interactive, unless
 * bAlwaysShow is set. When it does show a box there, it uses the service-notification option.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using LanleTor.Properties;

namespace LanleTor
{
	public abstract class CMessages
	{
		public static void ShowInfoMessage(string sText)
		{
			ShowInfoMessage(sText, Application.ProductName);
		}

		public static void ShowInfoMessage(string sText, string sCaption)
		{
			ShowMessage(sText, MessageBoxIcon.Asterisk, false, sCaption);
		}

        public static bool ShowQuestionMessage(string sQuestionMessage)
        {
            string sCaption = CWindows.ApplyVanillaToString(Application.ProductName);

            // Questions need a user to answer, so non-interactive use only raises a Trace
            // assertion.
            Trace.Assert(CApplication.IsUserInteractive, "Should not be called from non interactive mode.");

            if (MessageBox.Show(sQuestionMessage, sCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                return true;
            }

            return false;
        }

		public static void ShowWarningMessage(string sText)
		{
			ShowWarningMessage(sText, false);
		}

		public static void ShowWarningMessage(string sText, bool bAlwaysShow)
		{
			ShowMessage(sText, MessageBoxIcon.Warning, bAlwaysShow, Application.ProductName + " [SYSTEM_EXEPTION]");
		}

		public static void ShowWarningMessage(Exception ex)
		{
			// The exact-type check sends CWarning subclasses to the string overload, which shows
			// only Message under the product caption.
			if (ex.GetType() == typeof(CWarning))
				ShowWarningMessage((CWarning)ex);
			else
				ShowWarningMessage(ex.Message);
		}

		public static void ShowWarningMessage(Exception ex, bool bAlwaysShow)
		{
			if (ex.GetType() == typeof(CWarning))
				ShowWarningMessage((CWarning)ex, bAlwaysShow);
			else
				ShowMessage(ex.Message, MessageBoxIcon.Warning, bAlwaysShow, Application.ProductName + " [SYSTEM_EXEPTION]");
		}

		public static void ShowWarningMessage(CWarning exWarn)
		{
            ShowWarningMessage(exWarn, false);
		}

		public static void ShowWarningMessage(CWarning exWarn, bool bAlwaysShow)
		{
			ShowMessage(exWarn.Message, MessageBoxIcon.Warning, bAlwaysShow, exWarn.Caption);
		}

		public static void ShowErrorMessage(string sText)
		{
			ShowErrorMessage(sText, false);
		}

		public static void ShowErrorMessage(string sText, bool bAlwaysShow)
		{
			ShowMessage(sText, MessageBoxIcon.Error, bAlwaysShow, Application.ProductName + " [SYSTEM_EXEPTION]");
		}

		public static void ShowErrorMessage(Exception ex)
		{
			ShowErrorMessage(ex, false);
		}

		public static void ShowErrorMessage(Exception ex, bool bAlwaysShow)
		{
			string sText = string.Empty;

			sText = ex.Message;

			ShowMessage(sText, MessageBoxIcon.Error, bAlwaysShow, Application.ProductName + " [SYSTEM_EXEPTION]");
		}

		private static void ShowMessage(string sText, MessageBoxIcon Icon, bool bAlwaysShow, string sCaption)
		{
			bool bUi = CApplication.IsUserInteractive;

			CGlobalObjects.Log.WriteDebug("User interactive - " + bUi);
			CGlobalObjects.Log.WriteDebug("Always show - " + bAlwaysShow);
			CGlobalObjects.Log.WriteDebug("Message text - " + sText);

			sCaption = CWindows.ApplyVanillaToString(sCaption);

			// Non-interactive calls without bAlwaysShow end here, after the text has already been
			// logged.
			if (!bUi && !bAlwaysShow)
				return;

			if (!bUi)
				MessageBox.Show(sText, sCaption, MessageBoxButtons.OK, Icon, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
			else
				MessageBox.Show(sText, sCaption, MessageBoxButtons.OK, Icon);
		}
	}
}

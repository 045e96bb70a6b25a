/*
 * Thin logging and message-box layer. The Write methods forward to Diag at the matching level. The
 * Show methods display a modal box captioned with SharedLocalizer.ApplicationCaption.
 * ShowError(string) is the only one that reads Variables.IsTemplate: while that flag is true, it
 * shows nothing.
 */
using System;
using Simple.FileFunctions;
using SimpleCoverSheetShared.Localization;

namespace SimpleCoverSheetShared.Log
{
    public static class SCSLog
    {
        public static void WriteInfo(string message)
        {
            Diag.Write(message, DiagLevel.Info);
        }

        public static void WriteError(string message)
        {
            Diag.Error(message);
        }

        /// <summary>
        /// A null exception is silently ignored rather than logged.
        /// </summary>
        public static void WriteError(Exception ex)
        {
            if (ex != null)
            {
                Diag.Error(ex.Message, ex);
            }
        }

        public static void WriteWarning(string message)
        {
            Diag.Warn(message);
        }

        /// <summary>
        /// When IsTemplate is true, the message is dropped without logging and the flag stays true.
        /// </summary>
        public static void ShowError(string message)
        {
            if (!Variables.IsTemplate)
            {
                System.Windows.Forms.MessageBox.Show(message,
                     SharedLocalizer.ApplicationCaption,
                     System.Windows.Forms.MessageBoxButtons.OK,
                     System.Windows.Forms.MessageBoxIcon.Error);

                //If a template's datafields have 0 entries, the validation will throw an error since there's no datafields.  Changing from a class type to enum type, this code should not get called multiple times.
                Variables.IsTemplate = false;
            }
        }

        /// <summary>
        /// Shows the box regardless of IsTemplate. A null exception throws when ex.Message is read.
        /// </summary>
        public static void ShowError(Exception ex)
        {
            System.Windows.Forms.MessageBox.Show(ex.Message,
                 SharedLocalizer.ApplicationCaption,
                 System.Windows.Forms.MessageBoxButtons.OK,
                 System.Windows.Forms.MessageBoxIcon.Error);
        }

        public static void ShowWarning(string message)
        {
            System.Windows.Forms.MessageBox.Show(message,
                 SharedLocalizer.ApplicationCaption,
                 System.Windows.Forms.MessageBoxButtons.OK,
                 System.Windows.Forms.MessageBoxIcon.Warning);
        }

        public static void ShowInfo(string message)
        {
            System.Windows.Forms.MessageBox.Show(message,
                 SharedLocalizer.ApplicationCaption,
                 System.Windows.Forms.MessageBoxButtons.OK,
                 System.Windows.Forms.MessageBoxIcon.Information);
        }
    }
}

// The product's error handler of the send service (missing from the repository): an error is
// written to the debug log and the diagnostic log; outside the service also to the console.
using System;
using Simple.FileFunctions;
using SimpleShared.Utils;

namespace SimpleSend.BLL
{
    public static class ExceptionProcessor
    {
        /// <summary>Set once the service has started; then nobody sits at a console.</summary>
        public static bool ServiceRunning { get; set; }

        public static void Process(Exception exception)
        {
            DebugLog.AddToLog(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace, DiagLevel.Error);
            Diag.Error("SimpleSend", exception);
            if (!ServiceRunning)
                Console.Error.WriteLine(exception);
        }
    }
}

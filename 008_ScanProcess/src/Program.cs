/*
 * Starts the scan window from the command line. It needs at least four arguments and uses the
 * second, third and fourth as the save file, config file and scan flags. It then picks a log file,
 * compares a registry value with an encrypted hour stamp, and runs the form. Any exception is
 * written to the ScanError registry setting before the process exits.
 */
using System;
using System.Windows.Forms;
using Simple.FileFunctions;

namespace ScanProcess
{
    internal static class Program
    {
        private const string _keyReg = "85e59c6b-3c44-4fe4-840f-8535201f7507";
        private const string _keyLog = "ProcessLog";
        private const string _keyScanError = "ScanError";

        private static System.IO.Pipes.NamedPipeClientStream _pipeIn = null;
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // args[0] is never read. With fewer than four arguments the process returns before
                // any window or registry work.
                if (args.Length < 4)
                { return; }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                string saveFile = args[1];
                string configFile = args[2];
                string scanFlags = args[3];

                // Object initializers assign in the order written. ConfigFile must come before
                // SaveFile so the stop-file name can come from the loaded job settings. LogFile
                // comes last because its setter touches the scan driver, which reads ScanFlags and
                // JobSettings.
                ScanForm form = new(_pipeIn)
                {
                    ConfigFile = configFile,
                    SaveFile = saveFile,
                    ScanFlags = scanFlags,
                    TopMost = true,
                    LogFile = Reg32.GetVBSetting(_keyLog, "", "")
                };
                // A log path from the ProcessLog registry setting takes priority. Only when it is
                // empty does an 'l' flag derive one from the save file through FileTypes.SetType
                // with "log".
                if (string.IsNullOrEmpty(form.LogFile))
                {
                    if (scanFlags.Contains("l"))
                    {
                        form.LogFile = FileTypes.SetType(saveFile, "log");
                    }
                }
                if (!string.IsNullOrEmpty(form.LogFile)) { Diag.SetLevel(4); }

                // The stamp is year, month, day and 12-hour clock hour. If the current hour's
                // value does not match, the previous hour's value is also tried, so a value
                // written just before the hour changes still matches.
                string target = DateTime.Now.ToString("yyyyMMddhh");
                string key = EncryptionUtility.EncryptString(ref target);
                if (Reg32.GetVBSetting(_keyReg, "", "") != key)
                {
                    target = DateTime.Now.AddHours(-1).ToString("yyyyMMddhh");
                    key = EncryptionUtility.EncryptString(ref target);
                    if (Reg32.GetVBSetting(_keyReg, "", "") != key)
                    {
                        Console.Write("Scanning is not licensed. Closing");
                        return;
                    }
                }

                Application.Run(form);
            }
            catch (Exception ex)
            {
                // Records the failure in the ScanError registry setting, then ends the process
                // with the current exit code.
                Reg32.SetVBSetting(_keyScanError, "", ex.Message);
                Environment.Exit(Environment.ExitCode);
            }
        }
    }
}

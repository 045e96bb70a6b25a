using System;
using System.IO;
using Microsoft.Win32;
using Simple.FileFunctions;

namespace JalnoNixService;

/// <summary>
// Service-side diagnostic logging: a thin wrapper over Simple.FileFunctions.Diag.
/// </summary>
internal static class ServiceLog
{
    /// <summary>
    // Registry key under which each job's LogLevel value is kept.
    /// </summary>
    private const string ServiceKey = @"SYSTEM\CurrentControlSet\Services\JalnoNixService";

    /// <summary>
    // Sets the diag-level for the job from the registry. When the level is Off the log
    // is detached; otherwise a daily Process_ log is attached in the job's log folder.
    /// </summary>
    public static void Follow(string jobName, string jobFilePath)
    {
        try
        {
            // Diag-level by job name, resolved from the registry; Off -> detach.
            Diag.Level = LevelFor(jobName);
            // Level is stored before the Off test, so Off is left set on Diag after detaching.
            if (Diag.Level == DiagLevel.Off)
            {
                Diag.Detach();
                return;
            }

            // Otherwise turn logging on and attach the daily log file
            Diag.Enabled = true;

            // Logging is already enabled here; an empty folder returns with it enabled but no file
            // attached.
            string strLogFolder = JobLogFolder.Resolve(jobFilePath);

            if (string.IsNullOrEmpty(strLogFolder)) return;

            // One file per local day, named with the fixed yyyy-MM-dd pattern regardless of
            // culture.
            Diag.Attach(Path.Combine(strLogFolder, "Process_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
        }
        catch (Exception)
        {
            // logging never fails
        }
    }

    // ---- Write helpers ------------------------------
    public static void Info(string message)
    {
        try { Diag.Info("Service: " + message); } catch (Exception) { }
    }

    public static void Verbose(string message)
    {
        try { Diag.Verbose("Service: " + message); } catch (Exception) { }
    }

    public static void Warn(string message)
    {
        // Warnings are written at Step level, errors at Headline; whether either reaches the file
        // depends on Diag.Level.
        try { Diag.Write("WARNING - Service: " + message, DiagLevel.Step); } catch (Exception) { }
    }

    public static void Error(string message)
    {
        try { Diag.Write("ERROR - Service: " + message, DiagLevel.Headline); } catch (Exception) { }
    }

    /// <summary>
    // Resolves the diag-level for a job name by reading
    // HKLM\SYSTEM\CurrentControlSet\Services\JalnoNixService\{jobName}\LogLevel. Returns
    // Off when the key or value is missing or invalid.
    /// </summary>
    public static DiagLevel LevelFor(string jobName)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(jobName)) return DiagLevel.Off;

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServiceKey + @"\" + jobName))
            {
                if (key is null) return DiagLevel.Off;

                string raw = key.GetValue("LogLevel", string.Empty) as string;
                if (string.IsNullOrWhiteSpace(raw)) return DiagLevel.Off;

                // IsDefined rejects numeric text such as "42", which TryParse accepts but which
                // names no DiagLevel member.
                return Enum.TryParse(raw.Trim(), true, out DiagLevel parsed)
                    && Enum.IsDefined(typeof(DiagLevel), parsed)
                    ? parsed
                    : DiagLevel.Off;
            }
        }
        catch (Exception)
        {
            return DiagLevel.Off;
        }
    }

    /// <summary>
    // The "/d:N" switch to append to a JalnoNix.exe command line so the spawned
    // process logs at the resolved level. Empty when the level is Off.
    /// </summary>
    public static string SwitchFor(string jobName)
    {
        DiagLevel level = LevelFor(jobName);
        // A level of 3 gives " /d:3"; the leading space lets callers append it directly.
        return level == DiagLevel.Off ? string.Empty : " /d:" + (int)level;
    }
}

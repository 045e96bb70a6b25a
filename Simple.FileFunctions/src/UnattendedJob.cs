using System;
using System.Xml;

namespace Simple.FileFunctions
{
    /// <summary>
    /// Whether a job file can be run by the service with nobody at the screen: it must be a
    /// readable job with an input folder to watch, and must not ask for index values before a batch.
    /// </summary>
    public static class UnattendedJob
    {
        public static bool CanRun(string jobFile)
        {
            string reason = null;
            return CanRun(jobFile, ref reason);
        }

        /// <summary>False with the reason set when the job cannot run unattended.</summary>
        public static bool CanRun(string jobFile, ref string reason)
        {
            try
            {
                if (string.IsNullOrEmpty(jobFile) || !System.IO.File.Exists(jobFile))
                {
                    reason = "The job file does not exist.";
                    return false;
                }
                var xDoc = new XmlDocument();
                xDoc.Load(jobFile);
                if (xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB") == null)
                {
                    reason = "The file is not a job file.";
                    return false;
                }
                var input = xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/BATCH/INPUT");
                if (input == null || string.IsNullOrWhiteSpace(input.InnerText))
                {
                    reason = "The job has no input folder.";
                    return false;
                }
                var preIndex = xDoc.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/INDEX/PRE-INDEX_BATCH");
                if (preIndex != null && Strings.CBool(preIndex.InnerText))
                {
                    reason = "The job asks for index values before each batch.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                reason = "The job file cannot be read: " + ex.Message;
                return false;
            }
        }
    }
}

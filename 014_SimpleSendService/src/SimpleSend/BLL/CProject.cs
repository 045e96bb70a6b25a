// The product's send project (missing from the repository), with the members the service's
// runner and timer use. A project is stored as an XML file (XmlSerializer of this class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SimpleSend.BLL
{
    public class CProject
    {
        public DateTime StartTime { get; set; } = DateTime.Now;
        /// <summary>"Daily", "Mon-Fri", "Weekly" or "Monthly".</summary>
        public string Frequency { get; set; } = "Daily";
        /// <summary>Runs again every Interval minutes ("Mins") or hours ("Hours") after StartTime.</summary>
        public bool MoreThanDaily { get; set; }
        public string HoursMins { get; set; } = "Mins";
        public long Interval { get; set; }
        public CProjectOptions Options { get; set; } = new CProjectOptions();
        public List<CFileSet> FileSets { get; set; } = new List<CFileSet>();
        public List<CFtpTransfer> FTPTransfers { get; set; } = new List<CFtpTransfer>();
        public List<CEMailTransfer> EMailTransfers { get; set; } = new List<CEMailTransfer>();
        public List<CAutomailer> Automailers { get; set; } = new List<CAutomailer>();
        public List<CFileSync> FileSyncs { get; set; } = new List<CFileSync>();

        [XmlIgnore]
        public string FileName { get; set; }

        [XmlIgnore]
        public long SizeAllFileSets
        {
            get
            {
                long lSize = 0;
                foreach (CFileSet fileSet in FileSets)
                    lSize += fileSet.Size;
                return lSize;
            }
        }

        public CFileSet GetFileSetByName(string sName)
        {
            return FileSets.Find(f => string.Equals(f.Name, sName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads the project file; when it can't be read and a backup (file + ".bak") exists, the
        /// backup is read and bIsBackup set.
        /// </summary>
        public static CProject Open(string sFileName, ref bool bIsBackup)
        {
            CProject project;
            try
            {
                project = Read(sFileName);
                bIsBackup = false;
            }
            catch (Exception) when (File.Exists(sFileName + ".bak"))
            {
                project = Read(sFileName + ".bak");
                bIsBackup = true;
            }
            project.FileName = sFileName;
            foreach (ITransfer transfer in project.AllTransfers())
            {
                transfer.FileSetExtracter = new CFileSetExtracter();
                foreach (CTransferItem item in transfer.TransferItems)
                    item.Extracter = transfer.FileSetExtracter;
            }
            return project;
        }

        public void Save(string sFileName)
        {
            using (StreamWriter writer = new StreamWriter(sFileName))
                new XmlSerializer(typeof(CProject)).Serialize(writer, this);
        }

        private static CProject Read(string sFileName)
        {
            using (StreamReader reader = new StreamReader(sFileName))
                return (CProject)new XmlSerializer(typeof(CProject)).Deserialize(reader);
        }

        private IEnumerable<ITransfer> AllTransfers()
        {
            foreach (ITransfer t in FTPTransfers) yield return t;
            foreach (ITransfer t in EMailTransfers) yield return t;
            foreach (ITransfer t in Automailers) yield return t;
            foreach (ITransfer t in FileSyncs) yield return t;
        }
    }

    public class CProjectOptions
    {
        /// <summary>The project log; may hold JalnoNix folder names (%LOG%, ...) and %DATE%/%TIME%.</summary>
        public string LogFile { get; set; } = string.Empty;
        public bool OverwriteLog { get; set; }
    }
}

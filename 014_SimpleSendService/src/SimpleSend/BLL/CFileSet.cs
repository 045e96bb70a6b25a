// The product's file set (missing from the repository): the files of a folder that match a mask,
// or the files an index file lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SimpleSend.Utils;

namespace SimpleSend.BLL
{
    public class CFileSet
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>Folder to list; may hold JalnoNix folder names (%INPUT%, ...).</summary>
        public string Folder { get; set; } = string.Empty;
        public string Mask { get; set; } = "*";
        public bool IncludeSubFolders { get; set; }
        /// <summary>With Options.LoadFilesFromIndex: a text file naming one file a line (relative names lie under Options.Prefix).</summary>
        public string IndexFile { get; set; } = string.Empty;
        public CFileSetOptions Options { get; set; } = new CFileSetOptions();

        private List<CFileInfo> m_Files;

        [XmlIgnore]
        public List<CFileInfo> FileInfos
        {
            get
            {
                if (m_Files == null) RefreshFiles();
                return m_Files;
            }
        }

        [XmlIgnore]
        public List<string> FileNames
        {
            get { return FileInfos.ConvertAll(f => f.FullPath); }
        }

        /// <summary>Bytes of the files that exist now.</summary>
        [XmlIgnore]
        public long Size
        {
            get
            {
                long lSize = 0;
                foreach (CFileInfo info in FileInfos)
                    if (File.Exists(info.FullPath)) lSize += new FileInfo(info.FullPath).Length;
                return lSize;
            }
        }

        public void RefreshFiles()
        {
            List<CFileInfo> files = new List<CFileInfo>();
            if (Options.LoadFilesFromIndex)
            {
                string sIndex = StringHelper.ReplaceJalnoNixFolders(IndexFile);
                string sPrefix = StringHelper.ReplaceJalnoNixFolders(Options.Prefix);
                if (File.Exists(sIndex))
                    foreach (string sLine in File.ReadAllLines(sIndex))
                        if (sLine.Trim().Length > 0)
                            files.Add(new CFileInfo(Path.Combine(sPrefix, sLine.Trim())));
            }
            else
            {
                string sFolder = StringHelper.ReplaceJalnoNixFolders(Folder);
                if (Directory.Exists(sFolder))
                {
                    string[] sFiles = Directory.GetFiles(sFolder, string.IsNullOrEmpty(Mask) ? "*" : Mask,
                        IncludeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                    Array.Sort(sFiles, StringComparer.Ordinal);
                    foreach (string sFile in sFiles)
                        files.Add(new CFileInfo(sFile));
                }
            }
            m_Files = files;
        }

        public class CFileInfo
        {
            public CFileInfo(string sFullPath) { FullPath = Path.GetFullPath(sFullPath); }

            public string FullPath { get; private set; }
        }
    }

    public class CFileSetOptions
    {
        public bool LoadFilesFromIndex { get; set; }
        /// <summary>Folder of the indexed files; a stop file there keeps JalnoNix off it while sending.</summary>
        public string Prefix { get; set; } = string.Empty;
        public bool UseStopFiles { get; set; }
        public bool WaitOnFiles { get; set; }
        public bool MoveFiles { get; set; }
        public bool RemoveFiles { get; set; }
        public string MovePath { get; set; } = string.Empty;
    }
}

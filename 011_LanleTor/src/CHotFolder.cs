namespace LanleTor
{
    using System;
    using System.Diagnostics;

    using static LanleTor.CIO;

    /// <summary>
    /// Represents hot folder concept.
    /// </summary>
    public class CHotFolder
    {
        /// <summary>
        /// Null when the parameterless constructor is used. FileMask, GetNewFiles and
        /// GetNewFilesWithMultiMask all dereference it, so FolderPath must be set before any of
        /// them is used.
        /// </summary>
        private CDirectory m_FolderPath;

        /// <summary>
        /// Snapshot of the last full listing. A file counts as new only if it is absent from here.
        /// </summary>
        private CFiles m_FilesList = new CFiles();

        private bool m_bIncludeSubFolders;

        /// <summary>
        /// Read only by the multi-mask scan, which asserts it is not null.
        /// </summary>
        private string[] m_sFileMasks;

        private E_FileSort m_FileSort;

        private CLogEx m_Log = CGlobalObjects.Log;

        private string m_sName = string.Empty;

        private bool m_bActive = true;

        /// <summary>
        /// Constructs an object.
        /// </summary>
        public CHotFolder()
        {
        }

        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        public CHotFolder(string sFolderPath) : this()
        {
            Trace.Assert(!string.IsNullOrEmpty(sFolderPath), LanleTor.Properties.Resources.ASSERT_VALUE_MUST_BE_INITIALIZED);

            m_FolderPath = new CDirectory(sFolderPath);
        }

        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        /// <param name="sFileMask">Files mask to check in the hot folder.</param>
        public CHotFolder(string sFolderPath, string sFileMask) : this(sFolderPath)
        {
            Trace.Assert(!string.IsNullOrEmpty(sFileMask), LanleTor.Properties.Resources.ASSERT_VALUE_MUST_BE_INITIALIZED);

            m_FolderPath.FilesMask = sFileMask;
        }

        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        /// <param name="sFileMask">Files mask to check in the hot folder.</param>
        /// <param name="sName">Hot folder name.</param>
        public CHotFolder(string sFolderPath, string sFileMask, string sName) : this(sFolderPath, sFileMask)
        {
            m_sName = sName;
        }

        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        /// <param name="sFileMasks">An array of files masks to choose.</param>
        public CHotFolder(string sFolderPath, string[] sFileMasks) : this(sFolderPath)
        {
            Trace.Assert(!(sFileMasks == null), LanleTor.Properties.Resources.ASSERT_VALUE_MUST_BE_INITIALIZED);

            m_sFileMasks = sFileMasks;
        }

        /// <summary>
        /// Constructs an object.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        /// <param name="sFileMasks">An array of files masks to choose.</param>
        /// <param name="sName">Hot folder name.</param>
        public CHotFolder(string sFolderPath, string[] sFileMasks, string sName) : this(sFolderPath, sFileMasks)
        {
            m_sName = sName;
        }

        /// <summary>
        /// Hot folder path.
        /// </summary>
        public CDirectory FolderPath
        {
            get
            {
                return m_FolderPath;
            }

            set
            {
                // The casts force a reference comparison, bypassing any == overload CDirectory may
                // define.
                if ((object)m_FolderPath == (object)value)
                {
                    return;
                }

                m_FolderPath = value;
            }
        }

        /// <summary>
        /// An array of files masks to choose.
        /// </summary>
        public string[] FileMasks
        {
            get
            {
                return m_sFileMasks;
            }

            set
            {
                if (m_sFileMasks == value)
                {
                    return;
                }

                m_sFileMasks = value;
            }
        }

        /// <summary>
        /// Files mask to check in the hot folder.
        /// </summary>
        public string FileMask 
        { 
            get 
            { 
                return m_FolderPath.FilesMask; 
            } 
            
            set 
            {
                m_FolderPath.FilesMask = value;
            } 
        }

        /// <summary>
        /// Sets new files sorting algorythm.
        /// </summary>
        public E_FileSort FileSortType
        {
            get
            {
                return m_FileSort;
            }

            set
            {
                if (m_FileSort == value)
                {
                    return;
                }

                m_FileSort = value;
            }
        }

        /// <summary>
        /// Determines if hot folder will scan sub folders.
        /// </summary>
        public bool IncludeSubFolders
        {
            get
            {
                return m_bIncludeSubFolders;
            }

            set
            {
                if (m_bIncludeSubFolders == value)
                {
                    return;
                }

                m_bIncludeSubFolders = value;
            }
        }

        /// <summary>
        /// Hot folder name.
        /// </summary>
        public string Name
        {
            get
            {
                return m_sName;
            }

            set
            {
                if (m_sName == value)
                {
                    return;
                }

                m_sName = value;
            }
        }

        /// <summary>
        /// Gets new files from the hot folder.
        /// </summary>
        /// <returns>Returns new files that was not previously indexed, returns empty collection if no files is found...<see cref="CFiles"/></returns>
        public CFiles GetNewFiles()
        {
            // A listing failure throws before the snapshot is touched, so the next call compares
            // against the same earlier snapshot.
            CFiles AllFiles = GetFilesList(m_FolderPath);
            CFiles NewFiles = new CFiles();

            if (AllFiles.Count < 1)
            {
                // An empty listing forgets every file, so anything that appears later is reported
                // as new, including a file that was removed and put back.
                m_FilesList.Clear();

                return new CFiles();
            }

            for (int i = 0; i < AllFiles.Count; i++)
            {
                CFile file = AllFiles[i];

                // Whether two entries are the same file is decided by CFiles.Contains, not by this
                // class.
                if (!m_FilesList.Contains(file))
                {
                    NewFiles.Add(file);
                }
            }

            // The snapshot becomes the whole current listing, not just the new files. Files that
            // disappeared drop out of it and are reported again if they return.
            m_FilesList = AllFiles;

            // Only the returned new files are sorted; the snapshot keeps listing order.
            NewFiles.Sort(m_FileSort);
            return NewFiles;
        }

        /// <summary>
        /// Gets new files from the hot folder: multi mask version.
        /// </summary>
        /// <returns>Returns new files that was not previously indexed, returns empty collection if no files is found...<see cref="CFiles"/></returns>
        public CFiles GetNewFilesWithMultiMask()
        {
            // Same comparison as GetNewFiles, but over the results of every entry in FileMasks.
            // FileMask itself is not used for matching here.
            CFiles AllFiles = GetFilesListWithMultiMask(m_FolderPath);
            CFiles NewFiles = new CFiles();

            if (AllFiles.Count < 1)
            {
                m_FilesList.Clear();

                return new CFiles();
            }

            for (int i = 0; i < AllFiles.Count; i++)
            {
                CFile file = AllFiles[i];

                if (!m_FilesList.Contains(file))
                {
                    NewFiles.Add(file);
                }
            }

            m_FilesList = AllFiles;
            NewFiles.Sort(m_FileSort);

            return NewFiles;
        }

        /// <summary>
        /// Cleans files collection.
        /// </summary>
        public void CleanFilesList()
        {
            m_FilesList.Clear();
        }

        /// <summary>
        /// Indicates if hot folder is active.
        /// </summary>
        public bool Active
        {
            get
            {
                return m_bActive;
            }

            set
            {
                if (m_bActive == value)
                {
                    return;
                }

                m_bActive = value;
            }
        }

        /// <summary>
        /// Recursive. A failure in any subfolder is logged and rethrown as CWarning, which discards
        /// the files gathered so far.
        /// </summary>
        private CFiles GetFilesList(CDirectory Folder)
        {
            CFiles FilesList = new CFiles();

            try
            {
                FilesList.AddRange(Folder.GetFilesList());
            }
            catch (Exception ex)
            {
                m_Log.WriteError(ex);

                throw new CWarning(LanleTor.Properties.Resources.ERR_CANNOT_GET_FILES_LIST, ex.Message);
            }

            if (m_bIncludeSubFolders)
            {
                CDirectories SubFolders = Folder.GetSubFolders();

                for (int i = 0; i < SubFolders.Count; i++)
                {
                    CFiles filesList = GetFilesList(SubFolders[i]);
                    FilesList.AddRange(filesList);
                }
            }

            return FilesList;
        }

        private CFiles GetFilesListWithMultiMask(CDirectory Folder)
        {
            Trace.Assert(!(m_sFileMasks == null), LanleTor.Properties.Resources.ASSERT_OBJECT_WAS_NOT_INITIALIZED);

            CFiles FilesList = new CFiles();
            // The loop overwrites the folder's mask once per entry in m_sFileMasks, so the
            // caller's mask is saved here and put back after a successful listing.
            string sFilesMask = Folder.FilesMask;

            try
            {
                // A file matching two masks is added once per match, so the listing can hold
                // duplicates.
                for (int i = 0; i < m_sFileMasks.Length; i++)
                {
                    Folder.FilesMask = m_sFileMasks[i];
                    FilesList.AddRange(Folder.GetFilesList());
                }
            }
            catch (Exception ex)
            {
                m_Log.WriteError(ex);

                throw new CWarning(LanleTor.Properties.Resources.ERR_CANNOT_GET_FILES_LIST, ex.Message);
            }

            Folder.FilesMask = sFilesMask;

            // Subfolders are scanned with the same mask set, recursing through this method.
            if (m_bIncludeSubFolders)
            {
                CDirectories SubFolders = Folder.GetSubFolders();

                for (int i = 0; i < SubFolders.Count; i++)
                {
                    CFiles filesList = GetFilesListWithMultiMask(SubFolders[i]);
                    FilesList.AddRange(filesList);
                }
            }

            return FilesList;
        }
    }
}

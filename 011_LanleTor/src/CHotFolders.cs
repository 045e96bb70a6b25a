namespace LanleTor
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Represent collection of hot folders.
    /// </summary>
    public class CHotFolders
    {
        /// <summary>
        /// Folders keep insertion order, and indexes shift after RemoveAt.
        /// </summary>
        private List<CHotFolder> m_HotFolders;

        /// <summary>
        /// Constructs an object.
        /// </summary>
        public CHotFolders()
        {
            m_HotFolders = new List<CHotFolder>();
        }

        /// <summary>
        /// Gets hot folder from collection.
        /// </summary>
        /// <param name="Index">Hot folder index.</param>
        /// <returns>Returns hot folder from collection.<see cref="CHotFolder"/></returns>
        public CHotFolder this[int Index]
        {
            get
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException.
                CHotFolder Folder = m_HotFolders[Index];

                return Folder;
            }
        }

        /// <summary>
        /// Gets active hot folders from the collection.
        /// </summary>
        /// <returns>Returns collection of active hot folders.<see cref="CHotFolder"/></returns>
        public CHotFolders ActiveFolders
        {
            get
            {
                // A new collection is built on every read, holding the same CHotFolder instances.
                // Scanning through it updates their snapshots, but later changes to Active are not
                // reflected in it.
                CHotFolders ActiveFolders = new CHotFolders();

                for (int i = 0; i < m_HotFolders.Count; i++)
                {
                    if (m_HotFolders[i].Active == true)
                    {
                        ActiveFolders.Add(m_HotFolders[i]);
                    }
                }

                return ActiveFolders;
            }
        }

        /// <summary>
        /// Gets the number of hot folders.
        /// </summary>
        public int Count
        {
            get
            {
                return m_HotFolders.Count;
            }
        }

        /// <summary>
        /// Adds new hot folder to the collection.
        /// </summary>
        /// <param name="HotFolder">Hot folder to be added.<see cref="CHotFolder"/></param>
        public void Add(CHotFolder HotFolder)
        {
            // Only this overload asserts here; the string overloads rely on the CHotFolder
            // constructors to assert path and mask.
            Trace.Assert(!(HotFolder == null), LanleTor.Properties.Resources.ASSERT_OBJECT_WAS_NOT_INITIALIZED);

            m_HotFolders.Add(HotFolder);
        }

        /// <summary>
        /// Adds new hot folder to the collection.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        public void Add(string sFolderPath)
        {
            // There is no duplicate check. Adding the same path twice gives two folders, each with
            // its own snapshot, and both report the same new files.
            CHotFolder Folder = new CHotFolder(sFolderPath);
            m_HotFolders.Add(Folder);
        }

        /// <summary>
        /// Adds new hot folder to the collection.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        /// <param name="sFileMask">Files mask to check in the hot folder.</param>
        public void Add(string sFolderPath, string sFileMask)
        {
            CHotFolder Folder = new CHotFolder(sFolderPath, sFileMask);
            m_HotFolders.Add(Folder);
        }

        /// <summary>
        /// Adds new hot folder to the collection.
        /// </summary>
        /// <param name="sFolderPath">Hot folder path.</param>
        /// <param name="sFileMask">Files mask to check in the hot folder.</param>
        /// <param name="sName">Hot folder name.</param>
        public void Add(string sFolderPath, string sFileMask, string sName)
        {
            CHotFolder Folder = new CHotFolder(sFolderPath, sFileMask, sName);
            m_HotFolders.Add(Folder);
        }

        /// <summary>
        /// Removes hot folder from the collection.
        /// </summary>
        /// <param name="iIndex">Hot folder index to be removed.</param>
        public void RemoveAt(int iIndex)
        {
            // Removing a folder also drops its snapshot of seen files.
            m_HotFolders.RemoveAt(iIndex);
        }

        /// <summary>
        /// Removes all hot folders from the collection.
        /// </summary>
        public void Clear()
        {
            m_HotFolders.Clear();
        }
    }
}

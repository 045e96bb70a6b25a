/*
 * Wraps file and folder paths in small objects that query, copy, move, delete and list files
 * through System.IO, with static helpers for resolving paths and reading version strings. CFile
 * and CDirectory each hold only a path string, so every property reads the disk again and nothing
 * is cached. CFiles and CDirectories are plain ordered lists of them. Deleting a file goes through
 * one shared routine. When that delete throws, the file is queued in a static CTempFiles list, so
 * a later DeleteTempFiles call, or that list's finalizer, can retry it.
 */
namespace LanleTor
{
	using System;
	using System.IO;
	using System.Collections.Generic;
    using System.Security.Cryptography;
	using System.Windows.Forms;
	using System.Threading;
	using System.Diagnostics;

	using LanleTor.Properties;

	public static class CIO
	{
		[Serializable]
		public class CFile
		{
			/// <summary>
			/// The only state. Equality, hashing and every disk call use this exact string, so two
			/// instances for the same file compare unequal if their strings differ in form or case.
			/// </summary>
			private string m_sFullPath;

			public CFile()
			{
			}

			/// <summary>
			/// Null or empty names are stored as given. Anything else is resolved against the
			/// current working directory, so "a.txt" run from C:\Work becomes C:\Work\a.txt.
			/// </summary>
			public CFile(string sFileName)
				: this()
			{
				if (!string.IsNullOrEmpty(sFileName))
				{
					m_sFullPath = Path.GetFullPath(sFileName);
				}
				else
					m_sFullPath = sFileName;
			}

			/// <summary>
			/// Unlike the one-argument constructor, the combined path is not resolved to a full
			/// path, so a relative directory stays relative.
			/// </summary>
			public CFile(string sDirectory, string sFileName)
				: this()
			{
				m_sFullPath = Path.Combine(sDirectory, sFileName);
			}
			
			public string FullPath
			{
				get
				{
					return m_sFullPath;
				}
				set
				{
					if (m_sFullPath == value)
					{
						return;
					}
					m_sFullPath = value;
				}
			}

			public bool Exists
			{
				get
				{
					return File.Exists(m_sFullPath);
				}
			}

			/// <summary>
			/// Probes for a lock by opening the file for reading and closing it at once. Any
			/// exception, including a permission error, counts as locked and is logged.
			/// </summary>
			public bool Locked
			{
				get
				{
					
					FileStream fs;
					
					if (!Exists)			// If file doesn't exist no reason to get lock
						return false;

					try
					{
						fs = File.Open(m_sFullPath, FileMode.Open, FileAccess.Read);
						fs.Close();
						
					}
					catch
					{
						CGlobalObjects.Log.Write("File '" + m_sFullPath + "' is locked. Cannot open.");
						return true;
					}

					return false;
				}
			}

            public string Directory
			{
				get
				{
					return Path.GetDirectoryName(m_sFullPath);
				}
			}

            /// <summary>
            /// Builds a new CDirectory from the parent folder on each call; later changes to this
            /// file's path do not affect it.
            /// </summary>
            public CDirectory CDirectory
            {
                get
                {
                    return new CDirectory(Path.GetDirectoryName(m_sFullPath));
                }
            }

			public string Extension
			{
				get
				{
					return Path.GetExtension(m_sFullPath);
				}
				// Requires a non-null value whose first character is a dot. The old extension is
				// replaced, so C:\a\b.txt with ".log" becomes C:\a\b.log, and a path without an
				// extension simply gains one. Only the stored path changes; nothing is renamed on
				// disk.
				set
				{
					Trace.Assert(value != null, "Value shall not be null.");
					Trace.Assert(value[0] == '.', "File extension shall start with dot.");
					m_sFullPath = Path.Combine(Path.GetDirectoryName(m_sFullPath), (Path.GetFileNameWithoutExtension(m_sFullPath) + value));
				}
			}

            public string Name
            {
                get
                {
                    return Path.GetFileName(m_sFullPath);
                }
            }

            public string NameWithoutExtension
            {
                get
                {
                    return Path.GetFileNameWithoutExtension(m_sFullPath);
                }
            }

			public long FileLength
			{
				get
				{
					FileInfo fi = new FileInfo(m_sFullPath);
					return fi.Length;
				}
			}

            public DateTime CreationDate
            {
                get
                {
                    FileInfo fi = new FileInfo(m_sFullPath);
                    return fi.CreationTime;
                }
            }
			
			public void Delete()
			{
				DeleteFile(this);
			}

			public void MoveTo(string sNewFilePath)
			{
                // Resolve the new path; a file already there is replaced, unless it is this file
                sNewFilePath = Path.GetFullPath(sNewFilePath);

                // The comparison ignores case, so a move to the same file spelled with other
                // casing does not delete the source before File.Move runs.
                if (File.Exists(sNewFilePath) && !string.Equals(sNewFilePath, Path.GetFullPath(m_sFullPath), StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(sNewFilePath);
                }

                File.Move(m_sFullPath, sNewFilePath);
                m_sFullPath = sNewFilePath;
			}

			/// <summary>
			/// Keeps the file name and places the file in the given folder, deleting a same-named
			/// file there first. The stored path is the combined string without resolution, so it
			/// stays relative if the folder path is relative.
			/// </summary>
			public void MoveTo(CDirectory NewDirectory)
			{
				string sNewFilePath = Path.Combine(NewDirectory.FullPath, Name);
				if (File.Exists(sNewFilePath) && !string.Equals(Path.GetFullPath(sNewFilePath), Path.GetFullPath(m_sFullPath), StringComparison.OrdinalIgnoreCase))
				{
					File.Delete(sNewFilePath);
				}

				File.Move(m_sFullPath, sNewFilePath);
                m_sFullPath = sNewFilePath;
			}

            /// <summary>
            /// Ensures the target folder exists and returns a CFile with the same name inside it.
            /// An existing file there is neither overwritten nor reported; it is returned as if it
            /// were the copy.
            /// </summary>
            public CFile CopyTo(CDirectory DestinationFolder)
			{
                DestinationFolder.Create();

                CFile NewFile = DestinationFolder.GetNewCFile(Name);

                if (!NewFile.Exists)
                {
                    File.Copy(m_sFullPath, NewFile.FullPath);
                }

                return NewFile;
			}

			/// <summary>
			/// Creates the target's folder when needed and copies only when the target is absent;
			/// an existing target keeps its content.
			/// </summary>
			public void CopyTo(CFile NewFileName)
			{
				NewFileName.CDirectory.Create();

				if (!NewFileName.Exists)
				{
					File.Copy(m_sFullPath, NewFileName.FullPath);
				}
			}

			/// <summary>
			/// Changes only the stored path to the same name in another folder; nothing on disk
			/// moves.
			/// </summary>
			public void ChangeDirectory(string sNewDirectory)
			{
				m_sFullPath = Path.Combine(sNewDirectory, Name);
			}

			/// <summary>
			/// The new name is taken relative to the current folder. When the file does not exist,
			/// the call does nothing and the stored path keeps the old name. Otherwise MoveTo
			/// replaces any file already holding the new name.
			/// </summary>
			public void Rename(string sNewFileName)
			{
				string sTmp = Path.Combine(Directory, sNewFileName);
				if(Exists)
				{
					MoveTo(sTmp);
				}
			}

			/// <summary>
			/// Polls Locked once per second and throws CWarning once iTimeoutInSeconds waits have
			/// passed. With 3, checks happen near 0, 1 and 2 seconds, and the throw follows the
			/// third sleep without a final check. A timeout of 0 or 1 still sleeps one second
			/// before throwing, while an unlocked file returns at once.
			/// </summary>
			public void WaitWhileLocked(int iTimeoutInSeconds)
			{
				int iCounter = 0;
				while (Locked)
				{
					CGlobalObjects.Log.WriteDebug("Pausing for 1 seconds while file is locked.");
					Thread.Sleep(1 * 1000);
					iCounter++;
					if (iCounter >= iTimeoutInSeconds)
						throw new CWarning("Cannot open file " + m_sFullPath + ". File is locked.");
				}
			}

            /// <summary>
            /// Goes through the one-argument constructor, so the copy's path is resolved to a full
            /// path. It may therefore not equal the original when the original held a relative
            /// path.
            /// </summary>
            public CFile Clone()
            {
                CFile File = new CFile(this.FullPath);

                return File;
            }

            /// <summary>
            /// Compares stored path strings exactly, ordinal and case-sensitive, and returns false
            /// for null. GetHashCode hashes the same string, so hashing agrees with equality.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                return this.m_sFullPath == ((CFile)obj).m_sFullPath;
            }

            public override int GetHashCode()
            {
                return m_sFullPath.GetHashCode();
            }

            /// <summary>
            /// The same instance or two nulls give true, and a single null gives false. Otherwise
            /// the FullPath strings are compared exactly, as in Equals.
            /// </summary>
            public static bool operator ==(CFile File1, CFile File2)
            {
                if (Object.ReferenceEquals(File1, File2))
                {
                    return true;
                }

                if (Object.ReferenceEquals(File1, null) || Object.ReferenceEquals(File2, null))
                {
                    return false;
                }

                return File1.FullPath == File2.FullPath;
            }

            /// <summary>
            /// Mirrors ==: two nulls are equal and a null left side differs. Otherwise Equals
            /// handles a null right side by returning false, which makes the result true.
            /// </summary>
            public static bool operator !=(CFile File1, CFile File2)
            {
                if (((Object)File1 == null) && ((Object)File2 == null))
                {
                    return false;
                }

                if ((Object)File1 == null)
                {
                    return true;
                }

                return !File1.Equals(File2);
            }
        }

        ////////////////////////////////////////////////

        [Serializable]
        public class CFiles
        {
            /// <summary>
            /// Keeps insertion order until Sort is called. Duplicates are allowed because Add does
            /// not check Contains.
            /// </summary>
            private List<CFile> m_Files;

            public CFiles()
            {
                m_Files = new List<CFile>();
            }

            #region Properties

            public int Count { get { return m_Files.Count; } }

            public CFile this[int iIndex] { get { return m_Files[iIndex]; } }

            #endregion

            #region Public methods

            public void Clear()
            {
                m_Files.Clear();
            }

            public void Add(CFile File)
            {
                m_Files.Add(File);
            }

            public void Add(string sFile)
            {
                m_Files.Add(new CFile(sFile));
            }

            public void AddRange(CFiles Files)
            {
                for (int i = 0; i < Files.Count; i++)
                {
                    m_Files.Add(Files[i]);
                }
            }

            public void AddRange(String[] sFiles)
            {
                for (int i = 0; i < sFiles.Length; i++)
                {
                    Add(sFiles[i]);
                }
            }

            public void RemoveAt(int iIndex)
            {
                m_Files.RemoveAt(iIndex);
            }

            /// <summary>
            /// Relies on CFile.Equals, so a match needs the identical path string.
            /// </summary>
            public bool Contains(CFile File)
            {
                
                return m_Files.Contains(File);
            }

            public void Insert(int iIndex, CFile File)
            {
                m_Files.Insert(iIndex, File);
            }

            public string[] ToStringArray()
            {
                String[] Files = new String[m_Files.Count];

                for (int i = 0; i < m_Files.Count; i++)
                {
                    Files[i] = m_Files[i].FullPath;
                }

                return Files;
            }

            /// <summary>
            /// Reorders the list in place; None keeps the current order.
            /// </summary>
            public void Sort(E_FileSort SortType)
            {
                switch (SortType)
                {
                    case E_FileSort.None:
                        break;

                    case E_FileSort.Name:
                        m_Files.Sort(NameComparer);
                        break;

                    case E_FileSort.CreationDate:
                        m_Files.Sort(CreationDateComparer);
                        break;

                    case E_FileSort.Size:
                        m_Files.Sort(SizeComparer);
                        break;

                    default:
                        Trace.Fail("Unknown file sort type.");
                        break;
                }
            }

            #endregion

            #region Private methods

            /// <summary>
            /// Uses string.CompareTo on full paths, which is culture-sensitive rather than ordinal.
            /// </summary>
            private int NameComparer(CFile File1, CFile File2)
            {
                return File1.FullPath.CompareTo(File2.FullPath);
            }

            /// <summary>
            /// Missing files sort after existing ones and count as equal to each other. These
            /// checks come before FileLength, which would throw for a missing file. Existing files
            /// then sort by ascending size.
            /// </summary>
            private int SizeComparer(CFile File1, CFile File2)
            {
                if (!File1.Exists && !File2.Exists)
                {
                    return 0;
                }

                if (!File1.Exists && File2.Exists)
                {
                    return 1;
                }

                if (File1.Exists && !File2.Exists)
                {
                    return -1;
                }

                return File1.FileLength.CompareTo(File2.FileLength);
            }

            /// <summary>
            /// Uses the same missing-file rule as SizeComparer; existing files then sort oldest
            /// first by creation time.
            /// </summary>
            private int CreationDateComparer(CFile File1, CFile File2)
            {
                if (!File1.Exists && !File2.Exists)
                {
                    return 0;
                }

                if (!File1.Exists && File2.Exists)
                {
                    return 1;
                }

                if (File1.Exists && !File2.Exists)
                {
                    return -1;
                }

                return File1.CreationDate.CompareTo(File2.CreationDate);
            }

            #endregion
        }

        /////////////////////////////////////////////////

		[Serializable]
		public class CDirectory
		{
			private string m_sFullPath;
            /// <summary>
            /// Default mask for the parameterless GetFilesList; "*.*" matches every file.
            /// </summary>
            private string m_sFilesMask = "*.*";

            public CDirectory()
			{
            }

            /// <summary>
            /// The path is stored as given, without the full-path resolution the one-argument CFile
            /// constructor applies.
            /// </summary>
            public CDirectory(string sDirectoryName)
                : this()
			{
				m_sFullPath = sDirectoryName;
			}

            public CDirectory(string sRootPath, string sDirectoryName)
                : this()
			{
				m_sFullPath = Path.Combine(sRootPath, sDirectoryName);
			}

			public string FullPath
			{
				get
				{
					return m_sFullPath;
				}
				set
				{
					if (m_sFullPath == value)
					{
						return;
					}

					m_sFullPath = value;
				}
			}

			public bool Exists { get { return Directory.Exists(m_sFullPath); } }
            public string Name { get { return Path.GetFileName(m_sFullPath); } }

            public string FilesMask
            {
                get
                {
                    return m_sFilesMask;
                }
                set
                {
                    if (m_sFilesMask == value)
                    {
                        return;
                    }

                    m_sFilesMask = value;
                }
            }

            #region Folder managment

            public void Delete()
            {
                DeleteFolder(m_sFullPath);
            }

            public void Create()
            {
                CreateFolder(m_sFullPath);
            }

            #endregion

            #region Files and folders managment

            public string GetFullFilePath(string sFileName)
            {
                return Path.Combine(m_sFullPath, sFileName);
            }

            public CFile GetNewCFile(string sFileName)
            {
                return new CFile(Path.Combine(m_sFullPath, sFileName));
            }

            /// <summary>
            /// Returns the folder's top-level files matching FilesMask, sorted by full path. A
            /// missing folder yields an empty list.
            /// </summary>
            public CFiles GetFilesList()
            {
                CFiles Files = new CFiles();
                Files.AddRange(CIO.GetFilesList(m_sFullPath, m_sFilesMask));

                return Files;
            }

            public CFiles GetFilesList(string sFileMask)
            {
                CFiles Files = new CFiles();
                Files.AddRange(CIO.GetFilesList(m_sFullPath, sFileMask));

                return Files;
            }

            /// <summary>
            /// Unlike GetFilesList, this calls Directory.GetDirectories directly, so a missing
            /// folder throws instead of giving an empty list.
            /// </summary>
            public CDirectories GetSubFolders()
            {
                String[] sFolders = Directory.GetDirectories(m_sFullPath);

                CDirectories Directories = new CDirectories();
                Directories.AddRange(sFolders);

                return Directories;
            }

            /// <summary>
            /// Tests write access by creating, closing and deleting a probe file named ___tst.tmp
            /// in the folder. Any failure becomes a CWarning naming the folder. A missing folder
            /// passes without any check.
            /// </summary>
            public void CheckWriteAllowed()
			{
                try
                {
                    if (Directory.Exists(m_sFullPath))
                    {
                        string sFile = Path.Combine(m_sFullPath, "___tst.tmp");

                        FileStream FStream = File.Create(sFile);
                        FStream.Close();
                        File.Delete(sFile);
                    }
                }
                catch (Exception)
                {
                    throw new CWarning(Resources.ERR_ACCESS_TO_FOLDER_DENIED, new string[1] { m_sFullPath });
                }
			}

			public bool WriteAllowed
			{
				get
				{
					try
					{
						CheckWriteAllowed();
					}
					catch (CWarning)
					{
						return false;
					}

					return true;
				}
			}

			public bool HasFile(string sSearchFileName)
			{
				if (Directory.Exists(m_sFullPath))
				{
					string sFile = Path.Combine(m_sFullPath, sSearchFileName);
					return File.Exists(sFile);
				}

				return false;
			}

			/// <summary>
			/// Uses the same exact-string comparison as CFile.Equals, so "C:\a" and "C:\a\" count
			/// as different folders.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				return this.m_sFullPath == ((CDirectory)obj).m_sFullPath;
			}

			public override int GetHashCode()
			{
				return m_sFullPath.GetHashCode();
			}

            #endregion

            #region Private methods

            /// <summary>
            /// Removes the folder and everything in it. Top-level files first get the Temporary
            /// attribute, which replaces read-only and other flags so File.Delete accepts them;
            /// Directory.Delete then removes the rest recursively. Only IOException is logged and
            /// swallowed; other exceptions reach the caller.
            /// </summary>
            private void DeleteFolder(string sFolderPath)
			{
				try
				{
					if (Directory.Exists(sFolderPath))
					{
						string[] sFiles = Directory.GetFiles(sFolderPath);
						if (sFiles != null && sFiles.Length > 0)
						{
							for (int i = 0; i < sFiles.Length; i++)
							{
								File.SetAttributes(sFiles[i], FileAttributes.Temporary);
								File.Delete(sFiles[i]);
							}
						}

						Directory.Delete(sFolderPath, true);
					}
				}
				catch (IOException Exc)
				{
					CGlobalObjects.Log.WriteError(Exc);
				}
			}

			private void CreateFolder(string sFolderPath)
			{
				if (!Directory.Exists(sFolderPath))
				{
					Directory.CreateDirectory(sFolderPath);
				}

			}
            #endregion
        }

        //////////////////////
        [Serializable]
        public class CDirectories
        {
            private List<CDirectory> m_Directories;

            public CDirectories()
            {
                m_Directories = new List<CDirectory>();
            }

            #region Properties

            public int Count { get { return m_Directories.Count; } }

            public CDirectory this[int iIndex] { get { return m_Directories[iIndex]; } }

            #endregion

            #region Public methods

            public void Clear()
            {
                m_Directories.Clear();
            }

            public void Add(CDirectory Directory)
            {
                m_Directories.Add(Directory);
            }

            public void Add(string sDirectory)
            {
                m_Directories.Add(new CDirectory(sDirectory));
            }

            public void AddRange(CDirectories Directories)
            {
                for (int i = 0; i < Directories.Count; i++)
                {
                    m_Directories.Add(Directories[i]);
                }
            }

            public void AddRange(String[] sDirectories)
            {
                for (int i = 0; i < sDirectories.Length; i++)
                {
                    Add(sDirectories[i]);
                }
            }

            public void RemoveAt(int iIndex)
            {
                m_Directories.RemoveAt(iIndex);
            }

            public bool Contains(CDirectory Directory)
            {
                
                return m_Directories.Contains(Directory);
            }

            public void Insert(int iIndex, CDirectory Directory)
            {
                m_Directories.Insert(iIndex, Directory);
            }

            #endregion
        }

		#region File management environment

		/// <summary>
		/// Shared for the whole process: holds files whose deletion failed until DeleteTempFiles or
		/// the finalizer retries them.
		/// </summary>
		private static CTempFiles ms_TempFiles = new CTempFiles();

		/// <summary>
		/// Rooted paths are normalized. Relative ones are joined to sRootPath without
		/// normalization, so "..\x.txt" with root C:\App yields C:\App\..\x.txt as written.
		/// </summary>
		public static string GetFullPath(string sPath, string sRootPath)
		{
			if (Path.IsPathRooted(sPath))
			{
				return Path.GetFullPath(sPath);
			}
			else
			{
				return Path.Combine(sRootPath, sPath);
			}
		}

		/// <summary>
		/// Resolves relative paths against CApplication.Path rather than the working directory.
		/// </summary>
		public static string GetFullPath(string sPath)
		{
			return GetFullPath(sPath, CApplication.Path);
		}

		/// <summary>
		/// Reads the version string from the file's version resource; it is null when the file
		/// carries none.
		/// </summary>
		public static string GetFileVersion(CFile File)
		{
			FileVersionInfo info = FileVersionInfo.GetVersionInfo(File.FullPath);

			return info.FileVersion;
		}

		public static string GetFileVersion(string sFileName)
		{
			FileVersionInfo info = FileVersionInfo.GetVersionInfo(sFileName);

			return info.FileVersion;
		}

		/// <summary>
		/// Used by CFile.Delete and by the temp-file retry. A null or missing file is skipped. On
		/// any exception, the failure is logged when a log exists and the file is queued for retry,
		/// so the exception never reaches the caller.
		/// </summary>
		private static void DeleteFile(CFile FileName)
		{
			try
			{
				if (FileName == null)
				{
					return;
				}

				if (FileName.Exists)
				{
					// Setting only Temporary clears read-only and other flags that would make
					// File.Delete fail.
					File.SetAttributes(FileName.FullPath, FileAttributes.Temporary);
					File.Delete(FileName.FullPath);
				}
			}
			catch (Exception Exc)
			{
				if (CGlobalObjects.Log != null)
				{
					CGlobalObjects.Log.WriteDetailed("Cannot delete file \"" + FileName.FullPath + "\"");
					CGlobalObjects.Log.WriteDetailed("Error: " + Exc.Message);
					CGlobalObjects.Log.WriteDetailed("Add to collection for later deletion.");
				}

				// AddTempFile ignores a path that is already queued, so repeated failures for one
				// file leave a single entry.
				ms_TempFiles.AddTempFile(FileName);
			}
		}

		public static void AddTempFile(CFile FileName)
		{
			ms_TempFiles.AddTempFile(FileName);
		}

		public static void DeleteTempFiles()
		{
			ms_TempFiles.DeleteFiles();
		}

		private class CTempFiles
		{
			private CFiles m_TempFiles = new CFiles();

			public void DeleteFiles()
			{
				// Forcing a collection and running pending finalizers lets unreachable objects
				// release any file handles they still hold before the deletes are tried.
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();

				// Walks backwards so RemoveAt does not shift entries not yet visited. Each entry
				// gets one attempt and is then removed, even if it fails again. The retry goes
				// through CIO.DeleteFile, whose AddTempFile finds the path still queued and adds
				// nothing, so RemoveAt drops it.
				for (int p = m_TempFiles.Count - 1; p >= 0; p--)
				{
					DeleteFile(m_TempFiles[p]);
					m_TempFiles.RemoveAt(p);
				}
			}

			public void AddTempFile(CFile TempFile)
			{
				if (m_TempFiles.Contains(TempFile))
				{
					return;
				}

				m_TempFiles.Add(TempFile);
			}

			/// <summary>
			/// Runs one last retry of the queued deletes when the collector finalizes this
			/// instance.
			/// </summary>
			~CTempFiles()
			{
				DeleteFiles();
			}

			/// <summary>
			/// Clears the attributes and delegates to CFile.Delete, which catches its own delete
			/// errors. As a result, "Still cannot delete" is logged only when SetAttributes throws.
			/// </summary>
			private void DeleteFile(CFile TempFile)
			{
				try
				{
					if (TempFile == null)
					{
						return;
					}

					if (TempFile.Exists)
					{
						File.SetAttributes(TempFile.FullPath, FileAttributes.Temporary);
						
                        TempFile.Delete();
					}
				}
				catch
				{
					if (CGlobalObjects.Log != null)
					{
						CGlobalObjects.Log.Write("Still cannot delete file \"" + TempFile.FullPath + "\"");
					}
				}
			}
		}

		#endregion

		#region File and folder functions
		private static string[] GetFilesList(string sPath)
		{
			return GetFilesList(sPath, "*.*");
		}

		/// <summary>
		/// Returns full paths of matching top-level files, sorted with the default string comparer.
		/// A missing folder gives an empty array rather than an exception.
		/// </summary>
		private static string[] GetFilesList(string sPath, string sFileMask)
		{
			if (Directory.Exists(sPath))
			{
				String[] sFiles = Directory.GetFiles(sPath, sFileMask);
				
				Array.Sort(sFiles);
				
				return sFiles;
			}

			return new string[0];
		}
		
		#endregion
	}
}

/*
 * Wraps common file operations for a Windows host: waiting out file locks, moving and deleting
 * files, parsing and building paths, naming new files, hashing, opening files with the shell and
 * copying between files and streams. Move and Delete both call WaitForFileInUse, which polls
 * IsFileInUse, before they touch a file, and both trace errors and rethrow them unless
 * SuppressErrors is set. Deleting to the recycle bin goes from Delete through Send or
 * MoveToRecycleBin to ShellFileOperation, which picks the packed or default-layout SHFILEOPSTRUCT
 * for the process bitness before calling SHFileOperation. Several path helpers feed each other,
 * such as UniqueFile using GetFilePathNoExt and FileTypes.GetFileExtension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

namespace Simple.FileFunctions
{
    public static partial class Files
    {

        // External methods from various dlls: 
        [DllImport("Kernel32.dll")]
        private static extern uint GetShortPathName(string lpszLongPath, [Out] StringBuilder lpszShortPath, uint cchBuffer);

        /// <summary>
        /// Runs a shell verb on a file; ShowFileProperties uses it to open the Properties dialog.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// Mirrors the Win32 SHELLEXECUTEINFO layout field for field, so fields must not be
        /// reordered; cbSize must be set to the marshaled size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpVerb;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpParameters;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// Show command for nShow, with the value of the Win32 SW_SHOW constant.
        /// </summary>
        private const int SW_SHOW = 5;
        /// <summary>
        /// Shell mask flag that lets the "properties" verb be invoked for the file in
        /// ShowFileProperties.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 12;

        /// <summary>
        /// Tries to open the file for reading with no sharing allowed; any IOException, which
        /// covers sharing violations and a missing file, reports it as in use. Other exceptions,
        /// such as UnauthorizedAccessException, are not caught and reach the caller.
        /// </summary>
        public static bool IsFileInUse(string filePath)
        {
            FileStream Stream = null;
            var File = new FileInfo(filePath);
            try
            {
                Stream = File.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException ex)
            {
                Trace.WriteLine(string.Format("File In Use: {0}, {1}", filePath, ex.Message));

                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // The probe stream is closed in every case, so the check itself does not leave the
                // file locked.
                if (Stream != null)
                    Stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Returns false at once for a missing or unlocked file. Otherwise sleeps Interval
        /// milliseconds between checks for at most MaxWait milliseconds and returns the final
        /// check, so true means still locked. With the defaults lcv runs 1000, 950 and so on down
        /// to 0, allowing 20 sleeps. Interval must be positive: with 0, lcv never falls and the
        /// loop runs until the file is freed.
        /// </summary>
        public static bool WaitForFileInUse(string filePath, int MaxWait = 1000, int Interval = 50)
        {
            if (!File.Exists(filePath)) return false;
            if (IsFileInUse(filePath))
            {
                for (int lcv = MaxWait; IsFileInUse(filePath) && lcv > 0; lcv -= Interval)
                {
                    System.Threading.Thread.Sleep(Interval);
                }
                return IsFileInUse(filePath);
            }
            return false;
        }

        /// <summary>
        /// Force inheritance of permissions on a file
        /// </summary>
        public static void ForceInherit(string filePath)
        {
            // Failures are traced and swallowed, so a caller such as Move is not told that the ACL
            // change failed.
            try
            {
                // Get a FileSecurity object that represents the
                // current security settings.
                FileSecurity fsSecurity = File.GetAccessControl(filePath);

                // isProtected false turns inheritance from the parent folder back on;
                // preserveInheritance is ignored in that case.
                fsSecurity.SetAccessRuleProtection(false, false);

                // Set the new access settings.
                File.SetAccessControl(filePath, fsSecurity);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Error Setting File Inheritance: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Move source file to destination
        /// </summary>
        public static void Move(string Source, string Dest, bool Replace = true, bool Inherit = false, bool SuppressErrors = false)
        {
            // Any failure below, including the refusal when Replace is false, lands in the outer
            // catch, which traces it and rethrows unless SuppressErrors is set.
            try
            {
                // Identical strings are a no-op; the comparison is ordinal and case-sensitive, so
                // the same path written in different case still goes through the move.
                if (Source == Dest) return;
                // A source still locked after one second is only traced; the move is attempted
                // anyway.
                if (File.Exists(Source) && WaitForFileInUse(Source, 1000, 50))
                {
                    Trace.WriteLine(string.Format(string.Format("Source file is in use {0}", Source)));
                }
                if (File.Exists(Dest))
                {
                    if (WaitForFileInUse(Dest, 1000, 50))
                    {
                        Trace.WriteLine(string.Format(string.Format("Destination file is in use {0}", Dest)));
                    }
                    if (Replace)
                    {
                        // The source is first moved next to the destination under a .tmp name, so
                        // the old destination is deleted only after the new content is staged. If
                        // the delete fails, the staged file goes back to Source before the
                        // exception is rethrown. An existing Dest + ".tmp" makes this first move
                        // throw.
                        File.Move(Source, Dest + ".tmp");
                        try
                        {
                            File.Delete(Dest);
                        }
                        catch
                        {
                            File.Move(Dest + ".tmp", Source);
                            throw;
                        }
                        File.Move(Dest + ".tmp", Dest);
                    }
                    else
                    {
                        throw new Exception(string.Format("Destination file exists and Replace flag not specified {0}", Dest));
                    }
                }
                else
                {
                    File.Move(Source, Dest);
                }
                // Runs only after a successful move, on the final destination path.
                if (Inherit) ForceInherit(Dest);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Error Moving File: {0}", ex.Message));
                if (!SuppressErrors) throw ex;
            }
        }

        /// <summary>
        /// Determine if this is a fully-qualified path
        /// </summary>
        public static bool IsFullPath(this string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            // Needs a drive colon, a double backslash or a rooted Unix path, must pass IsValidFilename,
            // and must not name an existing directory. Existing folders therefore return false.
            return ((filePath.Contains(":") || filePath.Contains(@"\\") || filePath.StartsWith("/")) && IsValidFilename(filePath) && !Directory.Exists(filePath));
        }

        /// <summary>
        /// Splits on backslash or slash. A path with no separator, or only one at index 0, returns
        /// empty, so "a.txt" gives "".
        /// </summary>
        public static string GetFileName(string filePath)
        {
            int i = filePath.LastIndexOfAny(new[] { '\\', '/' });
            if (i > 0)
            {
                return filePath.Substring(i + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Get filename without extension
        /// </summary>
        public static string GetFileNameNoExt(string filePath)
        {
            // Built on GetFileName, so a bare name with no folder gives empty. Only a dot past
            // index 0 cuts: "C:\docs\report.v2.pdf" gives "report.v2", while ".gitignore" is kept
            // whole.
            string fName = GetFileName(filePath);
            int i = fName.LastIndexOf(".");
            if (i > 0)
            {
                fName = fName.Substring(0, i);
            }
            return fName;
        }

        /// <summary>
        /// Get full path of file with extension removed
        /// </summary>
        public static string GetFilePathNoExt(string filePath)
        {
            // Cuts at the last dot anywhere in the string, folder part included: "C:\in\scan.tif"
            // gives "C:\in\scan". A path with no dot past index 0 is returned unchanged.
            string fName = filePath;
            int i = fName.LastIndexOf(".");
            if (i > 0)
            {
                fName = fName.Substring(0, i);
            }
            return fName;
        }

        /// <summary>
        /// Return the file path
        /// </summary>
        public static string GetFileFolder(string filePath)
        {
            // A full file path returns everything before its last separator. A directory returns
            // itself without a trailing backslash. Anything else returns empty.
            if (IsFullPath(filePath))
            {
                int i = filePath.LastIndexOfAny(new[] { '\\', '/' });
                if (i > 0)
                {
                    return filePath.Substring(0, i);
                }

                return string.Empty;
            }

            if (Directory.Exists(filePath))
            {
                // Only one trailing backslash is stripped; a trailing forward slash stays.
                if (filePath.Substring(filePath.Length - 1) == @"\")
                    filePath = filePath.Substring(0, filePath.Length - 1);

                return filePath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Determine if a path is a valid windows filename
        /// </summary>
        public static bool IsValidFilename(string filePath, bool fileExists = false)
        {
            var retval = false;

            try
            {
                if (string.IsNullOrWhiteSpace(filePath)) return false;

                // A backslash past index 0 is allowed only with a drive colon at index 1:
                // "C:\a.txt" passes, "docs\a.txt" fails, and a UNC path starting with "\\" passes
                // because its first backslash is at index 0.
                if (filePath.IndexOf(@"\") > 0 && filePath.IndexOf(@":") != 1) return false;

                // The FileInfo constructor throws on malformed paths, and the three caught
                // exception types turn that into false. With fileExists false, any path that
                // survives construction counts as valid.
                var fi = new FileInfo(filePath);
                if (fileExists)
                {
                    retval = fi.Exists;
                }
                else
                {
                    retval = true;
                }
            }
            catch (ArgumentException) { }
            catch (PathTooLongException) { }
            catch (NotSupportedException) { }

            return retval;
        }

        /// <summary>
        /// Given 3 filenames, return the one that exists
        /// </summary>
        public static string WhichFileExists(string filePath1, string filePath2, string filePath3 = "")
        {
            // Checked in argument order, so the first existing path wins; null when none exists.
            // The empty default third path never exists.
            if (File.Exists(filePath1)) return filePath1;
            if (File.Exists(filePath2)) return filePath2;
            if (File.Exists(filePath3)) return filePath3;

            return null;
        }

        /// <summary>
        /// Replace Invalid Path Characters
        /// </summary>
        public static string ReplaceInvalidFileChars(string filePath, string ReplaceWith)
        {
            // Uses the invalid path characters, not the invalid file-name set, so separators and
            // colons are kept; each invalid character is replaced by ReplaceWith, which may be
            // empty.
            var chars = Path.GetInvalidPathChars().ToArray();
            var retval = filePath;
            for (var index = 0; index < chars.Length; index++)
            {
                retval = retval.Replace(
                   chars[index].ToString(),
                   ReplaceWith);
            }

            if (filePath != retval)
                Trace.WriteLine(string.Format(@"Replaced Characters in Filename: {0}, {1}", filePath, retval));

            return retval;
        }

        /// <summary>
        /// Return a filename in the temp directory with the extension requested
        /// </summary>
        public static string TempFileExt(string fileExt, string SubFolder = "Contoso Imaging")
        {
            var tempPath = Folders.TempFolderPath(SubFolder);
            // Input with a dot, such as "scan.pdf" or ".pdf", is cut to ".pdf"; a dot-free "pdf"
            // is used as is, and Path.ChangeExtension adds the dot either way.
            if (fileExt.Contains("."))
                fileExt = Path.GetExtension(fileExt);
            // A new GUID as the base name gives a different name on each call without checking the
            // disk.
            var fName = Path.ChangeExtension(Guid.NewGuid().ToString(), fileExt);

            return Path.Combine(tempPath, fName);
        }

        /// <summary>
        /// Return a file name that does not exist yet, numbering it if needed
        /// </summary>
        public static string UniqueFile(string filePath, int numLen, string sep, bool numberFirst)
        {
            // Candidates are the path without its extension, sep, and a counter padded with zeros
            // to numLen digits, followed by the old extension. Example with "C:\out\scan.tif",
            // numLen 3 and sep "_": if scan.tif exists, scan_001.tif is tried next, then
            // scan_002.tif. numberFirst skips the plain name and starts at 001. PadLeft never
            // truncates, so counters past numLen digits just grow longer.
            var justFile = GetFilePathNoExt(filePath);
            string fExt = FileTypes.GetFileExtension(filePath);

            string retFile = string.Empty;
            int ind = 1;
            if (numberFirst)
            {
                retFile = justFile + sep + ind.ToString().PadLeft(numLen, '0') + "." + fExt;
                ind++;
            }
            else
            {
                retFile = filePath;
            }

            while (File.Exists(retFile))
            {
                retFile = justFile + sep + ind.ToString().PadLeft(numLen, '0') + "." + fExt;
                ind++;
            }

            return retFile;
        }

        /// <summary>
        /// Collects the integers that follow sDefaultName in names starting with it, sorts them,
        /// and returns the prefix with the smallest positive number not taken. Example: "Page1",
        /// "Page2" and "Page4" with "Page" give [1,2,4]; at i = 3 the entry is 4, so the result is
        /// "Page3". With no numbered names the result is "Page1", and a gap-free run 1..n gives
        /// n+1.
        /// </summary>
        public static string GetNumerableName(string[] arNames, string sDefaultName)
        {
            List<int> vOrderedNames = new List<int>();

            for (int i = 0; i < arNames.Length; i++)
            {
                int nTemp;
                // A name equal to sDefaultName leaves an empty suffix, which TryParse rejects, so
                // that name is ignored.
                if (arNames[i].StartsWith(sDefaultName) &&
                    int.TryParse(arNames[i].Substring(sDefaultName.Length, arNames[i].Length - sDefaultName.Length), out nTemp))
                {
                    vOrderedNames.Add(nTemp);
                }
            }

            vOrderedNames.Sort();

            for (int i = 1; i < vOrderedNames.Count + 1; i++)
            {
                if (i != vOrderedNames[i - 1])
                {
                    return sDefaultName + i.ToString();
                }
            }

            return sDefaultName + (vOrderedNames.Count + 1).ToString();
        }

        /// <summary>
        /// A missing file is a no-op. The result of the lock wait is ignored, so the delete is
        /// tried even if the file is still in use. Recycle sends the file to the recycle bin:
        /// silently through MoveToRecycleBin when SuppressErrors is set, otherwise through Send,
        /// which may show the shell's permanent-delete warning. Without Recycle the file is deleted
        /// permanently.
        /// </summary>
        public static void Delete(string filePath, bool SuppressErrors = false, bool Recycle = false, int MaxWait = 2000)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    if (MaxWait > 0) WaitForFileInUse(filePath, MaxWait, 50);
                    if (Recycle)
                    {
                        if (SuppressErrors)
                            MoveToRecycleBin(filePath);
                        else
                            Send(filePath);
                    }
                    else
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Exception in Delete: {0}, {1}", filePath, ex.Message));
                if (!SuppressErrors) throw ex;
            }
        }

        /// <summary>
        /// Reads a quoted path after a "/c:" switch. The switch must not sit at index 0, and the +4
        /// skips "/c:" plus one more character, the opening quote. Example: app.exe
        /// /c:"D:\jobs\a.job" finds the switch at 8, keeps D:\jobs\a.job" and cuts at the closing
        /// quote. With no closing quote, or one in the first two characters, the result is empty.
        /// </summary>
        public static string GetJobPathFromCommandLine(string commandline)
        {
            var retPath = string.Empty;

            if (!string.IsNullOrEmpty(commandline))
            {
                var startInd = commandline.IndexOf("/c:");
                if (startInd > 0)
                {
                    commandline = commandline.Substring(startInd + 4);
                    var endInd = commandline.IndexOf(@"""");
                    if (endInd > 1)
                    {
                        retPath = commandline.Substring(0, endInd);
                    }
                }
            }

            return retPath;
        }

        /// <summary>
        /// Reads the whole file into memory, hashes it with MD5 and returns the 16 hash bytes as 32
        /// lowercase hex characters.
        /// </summary>
        public static string GetMD5HashFromFile(string filePath)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                byte[] retVal = md5.ComputeHash(System.IO.File.ReadAllBytes(filePath));
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < retVal.Length; i++)
                {
                    sBuilder.Append(retVal[i].ToString("x2"));
                }

                return sBuilder.ToString();
            }
        }

        /// <summary>
        /// Hands the quoted path to explorer, which opens it with the program associated with its
        /// extension. Disposing the Process object only releases its handle; the started program
        /// keeps running.
        /// </summary>
        public static void OpenWithDefaultProgram(string path)
        {
            using (var fileopener = new Process())
            {
                fileopener.StartInfo.FileName = "explorer";
                fileopener.StartInfo.Arguments = "\"" + path + "\"";
                fileopener.Start();
            }
        }

        public static bool HasTextFile(string path)
        {
            if (!IsValidFilename(path))
                return false;

            // Looks for a sibling with the extension swapped to txt: "C:\in\scan.tif" checks for
            // "C:\in\scan.txt".
            var txtpath = FileTypes.SetType(path, FileTypes.TypeTXT);
            return System.IO.File.Exists(txtpath);
        }

        public static string GetTextFile(string path)
        {
            try
            {
                if (!IsValidFilename(path))
                    return string.Empty;

                // Lists every file in the same folder that shares the base name, with any
                // extension, and returns the first one the enumeration yields whose extension is
                // in TypeTextView; this can be path itself when it is a text type. Any exception,
                // such as one from a path with no folder part, yields empty.
                var files = Directory.EnumerateFiles(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path) + ".*");
                foreach (var file in files)
                {
                    if (FileTypes.IsInType(file, FileTypes.TypeTextView))
                    {
                        return file;
                    }
                }
            }
            catch(Exception) { }

            return string.Empty;
        }

        public static string GetShortPathName(string longName)
        {
            // Calls the Kernel32 function of the same name with a 1000-character buffer and
            // returns the buffer contents as a string.
            StringBuilder builder = new StringBuilder(1000);
            uint bufferSize = (uint)builder.Capacity;

            // Get an 8.3 file system name
            GetShortPathName(longName, builder, bufferSize);

            return builder.ToString();
        }

        #region Assembly file info

        public static string GetInfo(string PathToExeFile)
        {
            // Returns the FileVersion from the file's version resource; a missing file or any
            // exception yields an empty string.
            var retVersion = string.Empty;
            try
            {
                if (File.Exists(PathToExeFile))
                {
                    var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(PathToExeFile);
                    retVersion = fvi.FileVersion;
                }
            }
            catch { }

            return retVersion;
        }

        #endregion Assembly file info

        /// <summary>
        /// Action for Files, to show properties for a file from the system
        /// </summary>
        public static void ShowFileProperties(string Filename)
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            // cbSize must hold the marshaled struct size before ShellExecuteEx runs.
            info.cbSize = Marshal.SizeOf(info);
            info.lpVerb = "properties";
            info.lpFile = Filename;
            info.nShow = SW_SHOW;
            info.fMask = SEE_MASK_INVOKEIDLIST;
            ShellExecuteEx(ref info);
        }

        /// <summary>
        /// Picks the largest of GB, MB or KB (powers of 1024) that bytes reaches and formats with
        /// up to two decimals, trailing zeros dropped: 1536 gives "1.5 KB" and 1073741824 gives "1
        /// GB". Values under 1024 print as raw bytes, and zero or negative input gives "0 Bytes".
        /// </summary>
        public static string GetFileSizeString(double bytes)
        {
            string retSize = "0 Bytes";
            if (bytes >= 1073741824.0)
                retSize = String.Format(CultureInfo.InvariantCulture, "{0:##.##}", bytes / 1073741824.0) + " GB";
            else if (bytes >= 1048576.0)
                retSize = String.Format(CultureInfo.InvariantCulture, "{0:##.##}", bytes / 1048576.0) + " MB";
            else if (bytes >= 1024.0)
                retSize = String.Format(CultureInfo.InvariantCulture, "{0:##.##}", bytes / 1024.0) + " KB";
            else if (bytes > 0 && bytes < 1024.0)
                retSize = Convert.ToString(bytes) + " Bytes";

            return retSize;
        }

        /// <summary>
        /// Returns the length as a double; a missing file gives 0, the same as an empty file.
        /// </summary>
        public static double GetFileSize(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileInfo fi = new FileInfo(filePath);
                return fi.Length;
            }

            return 0;
        }

        /// <summary>
        /// Values equal the shell's FOF_* constants and combine bitwise into SHFILEOPSTRUCT.fFlags.
        /// FOF_ALLOWUNDO sends deletions to the recycle bin, and FOF_WANTNUKEWARNING asks the shell
        /// to warn when a file would be deleted permanently instead.
        /// </summary>
        [Flags]
        public enum FileOperationFlags : ushort
        {
            FOF_SILENT = 0x0004,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_ALLOWUNDO = 0x0040,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOERRORUI = 0x0400,
            FOF_WANTNUKEWARNING = 0x4000,
        }
        /// <summary>
        /// Shell FO_* codes placed in wFunc; only FO_DELETE is used here.
        /// </summary>
        public enum FileOperationType : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }
        /// <summary>
        /// Pack = 1 with Auto charset follows the layout the shell expects for this struct in a 32-bit process.
        /// Changing the field order or packing breaks the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType wFunc;
            public string pFrom;
            public string pTo;
            public FileOperationFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

        /// <summary>
        /// Same fields with default packing, the layout a 64-bit process needs; ShellFileOperation
        /// fills it from SHFILEOPSTRUCT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEOPSTRUCT64
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType wFunc;
            public string pFrom;
            public string pTo;
            public FileOperationFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        /// <summary>
        /// Binds the same shell export to the 64-bit struct layout.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, EntryPoint = "SHFileOperation")]
        private static extern int SHFileOperation64(ref SHFILEOPSTRUCT64 FileOp);

        /// <summary>
        /// IntPtr.Size 8 means a 64-bit process, so the fields are copied into SHFILEOPSTRUCT64,
        /// the call is made, and the outputs fAnyOperationsAborted and hNameMappings are copied
        /// back. The shell's int result, zero on success, is returned as is.
        /// </summary>
        private static int ShellFileOperation(ref SHFILEOPSTRUCT fileop)
        {
            if (IntPtr.Size != 8) return SHFileOperation(ref fileop);
            var op64 = new SHFILEOPSTRUCT64
            {
                hwnd = fileop.hwnd,
                wFunc = fileop.wFunc,
                pFrom = fileop.pFrom,
                pTo = fileop.pTo,
                fFlags = fileop.fFlags,
                hNameMappings = fileop.hNameMappings,
                lpszProgressTitle = fileop.lpszProgressTitle
            };
            int result = SHFileOperation64(ref op64);
            fileop.fAnyOperationsAborted = op64.fAnyOperationsAborted;
            fileop.hNameMappings = op64.hNameMappings;
            return result;
        }

        /// <summary>
        /// Builds an FO_DELETE request with FOF_ALLOWUNDO always set, so the file goes to the
        /// recycle bin. Returns true whatever the shell reports.
        /// </summary>
        private static bool Send(string path, FileOperationFlags flags)
        {
            SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT();
            fileop.wFunc = FileOperationType.FO_DELETE;
            // pFrom is a list of null-terminated names ended by an extra null; the appended nulls
            // close this one-name list.
            fileop.pFrom = path + '\0' + '\0';
            fileop.fFlags = FileOperationFlags.FOF_ALLOWUNDO | flags;

            ShellFileOperation(ref fileop);
            return (true);
        }

        /// <summary>
        /// Also sets FOF_WANTNUKEWARNING, so the shell can warn before a file that cannot be
        /// recycled is deleted permanently.
        /// </summary>
        public static bool Send(string path)
        {
            // FOF_ALLOWUNDO
            // Preserve undo information, if possible.

            // FOF_NOCONFIRMATION
            // Show no confirmation dialog box to user.

            return (Send(path, FileOperationFlags.FOF_NOCONFIRMATION | FileOperationFlags.FOF_WANTNUKEWARNING));
        }

        public static bool MoveToRecycleBin(string path)
        {
            // Fully silent recycle with no confirmation, progress or error UI; Delete uses it when
            // errors are suppressed.
            return (Send(path, FileOperationFlags.FOF_NOCONFIRMATION | FileOperationFlags.FOF_NOERRORUI | FileOperationFlags.FOF_SILENT));
        }

        /// <summary>
        /// Same request as Send but without FOF_ALLOWUNDO, so the file is deleted permanently.
        /// Returns false only if the call throws; the shell's result code is not used.
        /// </summary>
        private static bool deleteFile(string path, FileOperationFlags flags)
        {
            try
            {
                SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT();
                fileop.wFunc = FileOperationType.FO_DELETE;
                fileop.pFrom = path + '\0' + '\0';
                fileop.fFlags = flags;

                ShellFileOperation(ref fileop);
                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        }

        public static bool DeleteCompletelySilent(string path)
        {
            // Permanent delete with no confirmation, progress or error UI.
            return deleteFile(path, FileOperationFlags.FOF_NOCONFIRMATION |
                                    FileOperationFlags.FOF_NOERRORUI |
                                    FileOperationFlags.FOF_SILENT);
        }

        /// <summary>
        /// Loads the whole file into a byte array and wraps it in a MemoryStream at position 0; the
        /// caller owns and disposes the returned stream.
        /// </summary>
        public static MemoryStream FileToStream(string fileName)
        {
            // Open file for reading
            FileStream fileStream = System.IO.File.OpenRead(fileName);

            // Create a byte array of file stream length
            byte[] bytes = new byte[fileStream.Length];

            //Read block of bytes from stream into the byte array
            fileStream.Read(bytes, 0, System.Convert.ToInt32(fileStream.Length));

            //Close the File Stream
            fileStream.Close();
            return new MemoryStream(bytes); //return the byte data
        }

        /// <summary>
        /// Creates or overwrites fileOut and copies stream into it in 256-byte chunks until Read
        /// returns 0. The input stream is closed as well, so callers cannot use it afterwards.
        /// </summary>
        public static void StreamToFile(Stream stream, string fileOut)
        {
            byte[] bytes = new byte[256];

            // Read from response and write to file
            FileStream fileStream = new System.IO.FileStream(fileOut, FileMode.Create, FileAccess.Write);
            int bytesRead = stream.Read(bytes, 0, 256);
            while (bytesRead > 0)
            {
                fileStream.Write(bytes, 0, bytesRead);
                bytesRead = stream.Read(bytes, 0, 256);
            }
            stream.Close();
            fileStream.Close();
        }

    }
}

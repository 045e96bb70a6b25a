/*
 * Wraps registry access for the suite: settings and default folders under a per-product key in the
 * machine and user hives, older per-user settings under the VB and VBA Program Settings key, and
 * branded application names. It also manages a folder right-click menu entry under Directory\shell
 * and file-extension associations. Most methods catch registry errors and return a default, empty
 * value or false instead of throwing. GetLMSetting and SetLMSetting work as a pair: a user-hive
 * value overrides the machine value on read, so a successful machine write removes any user value
 * of the same name.
 */
using System;
using Microsoft.Win32;
using System.IO;


namespace Simple.FileFunctions
{
    public static class Reg32
    {
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, int uFlags, int dwItem1, int dwItem2);
        /// <summary>
        /// Passed to SHChangeNotify to tell the shell that file associations changed; with the
        /// IDLIST flag and both item arguments zero, no particular item is named.
        /// </summary>
        private const int SHCNE_ASSOCCHANGED = 0x8000000;
        private const int SHCNF_IDLIST = 0;

        // Reads the value of a branded registration field. The configured value for
        // an AppName can be configured for branded applications
        private static string BrandingValue(RegistryKey key, string fallback, params string[] valueNames)
        {
            // Names are tried in order and the first non-blank value wins, so for cover sheets
            // OEMCSName takes precedence over OEMCoverSheetName. A read error on one name moves on
            // to the next, and if none has text the fallback is returned.
            foreach (string name in valueNames)
            {
                try
                {
                    object value = key.GetValue(name);
                    string text = value == null ? null : value.ToString();
                    if (!string.IsNullOrWhiteSpace(text))
                        return text;
                }
                catch
                {
                    // Keep scanning other spellings/keys.
                }
            }
            return fallback;
        }

        public static string GetOEMName(string AppName)
        {
            string retval = AppName;
            try
            {
                // Branding presence test: no key == no branding == exact behavior unchanged.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\JalnoNix\\Registration"))
                {
                    if (key == null)
                        return retval;
                    // Known applications map to fixed value names, with SimpleView and SimpleQC
                    // sharing one. Any other AppName is looked up as a value named after itself.
                    // Without a branded value, or on any registry error, the name comes back
                    // unchanged.
                    switch (AppName)
                    {
                        case "SimpleView":
                        case "SimpleQC":
                            retval = BrandingValue(key, retval, "OEMQCName");
                            break;
                        case "SimpleCoversheet":
                            retval = BrandingValue(key, retval, "OEMCSName", "OEMCoverSheetName");
                            break;
                        case "SimpleSend":
                            retval = BrandingValue(key, retval, "OEMSendName");
                            break;
                        case "JalnoNix":
                            retval = BrandingValue(key, retval, "OEMIndexName");
                            break;
                        default:
                            // Dynamic branding name for any other app.
                            retval = BrandingValue(key, retval, AppName);
                            break;
                    }
                }
            }
            catch
            {
                // riding it out
            }
            return retval;
        }
        public static string GetDefaultFolder(string FolderType)
        {

            // value from registry
            return GetLMSetting("JalnoNix", "DefaultFolders", FolderType);

        }
        public static bool SetDefaultFolder(string FolderType, string FolderPath)
        {

            return SetLMSetting("JalnoNix", "DefaultFolders", FolderType, FolderPath);

        }

        /// <summary>
        /// Per-user values take precedence: any non-null value under HKCU is returned first. From
        /// HKLM, a missing key gives an empty string rather than DefaultValue, and a missing value
        /// gives DefaultValue, or empty when that is null. A registry exception returns
        /// DefaultValue itself, which can be null.
        /// </summary>
        public static string GetLMSetting(string AppName, string Section, string KeyName, string DefaultValue = null)
        {
            string subKeyPath = "Software\\" + AppName + "\\" + Section;

            try
            {
                using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(subKeyPath))
                {
                    if (userKey != null)
                    {
                        object userValue = userKey.GetValue(KeyName);
                        if (userValue != null)
                            return userValue.ToString();
                    }
                }
            }
            catch
            {
                // riding it out
            }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKeyPath))
                {
                    if (key == null)
                        return string.Empty;

                    object value = key.GetValue(KeyName, DefaultValue);
                    return value == null ? string.Empty : value.ToString();
                }
            }
            catch
            {
                return DefaultValue;
            }
        }
        /// <summary>
        /// Writes to HKLM, which normally needs administrator rights, then deletes any HKCU value
        /// of the same name; GetLMSetting reads HKCU first, so a leftover user value would hide the
        /// new machine value. If the machine write fails, the value goes to HKCU instead. False
        /// means the value was null or neither hive accepted it.
        /// </summary>
        public static bool SetLMSetting(string AppName, string Section, string KeyName, string NewValue)
        {
            if (NewValue == null)
                return false;

            string subKeyPath = "Software\\" + AppName + "\\" + Section;

            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKeyPath))
                {
                    if (key != null)
                    {
                        key.SetValue(KeyName, NewValue);

                        try
                        {
                            using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(subKeyPath, true))
                            {
                                if (userKey != null && userKey.GetValue(KeyName) != null)
                                    userKey.DeleteValue(KeyName, false);
                            }
                        }
                        catch
                        {
                            // User hive cleanup is opportunistic; HKLM already has the setting.
                        }

                        return true;
                    }
                }
            }
            catch
            {
                // Fall through and try the legacy writable hive.
            }

            try
            {
                using (RegistryKey userKey = Registry.CurrentUser.CreateSubKey(subKeyPath))
                {
                    if (userKey != null)
                    {
                        userKey.SetValue(KeyName, NewValue);
                        return true;
                    }
                }
            }
            catch
            {
                // Can't read or write.
            }

            return false;
        }

        /// <summary>
        /// JobName adds a subkey under the per-user settings key, and an empty JobName still
        /// appends a backslash. Any exception gives an empty string, not DefaultValue.
        /// </summary>
        public static string GetVBSetting(string SettingName, string JobName = null, string DefaultValue = null)
        {

            try
            {
                string RegKey = "HKEY_CURRENT_USER\\Software\\VB and VBA Program Settings\\JalnoNix";
                if (JobName != null)
                {
                    RegKey += "\\" + JobName;
                }
                // Registry.GetValue returns null when the key is missing, and the default is used
                // then. With a null default, ToString throws and the result is empty, so any
                // missing setting reads as empty or as the given default.
                return (Registry.GetValue(RegKey, SettingName, DefaultValue) ?? DefaultValue).ToString();

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A null value is stored as an empty string. Registry.SetValue creates the key path when
        /// it is missing.
        /// </summary>
        public static bool SetVBSetting(string SettingName, string JobName = null, string NewValue = null)
        {
            try
            {
                string RegKey = "HKEY_CURRENT_USER\\Software\\VB and VBA Program Settings\\JalnoNix";
                if (NewValue == null)
                    NewValue = "";
                if (JobName != null)
                {
                    RegKey += "\\" + JobName;
                }
                Registry.SetValue(RegKey, SettingName, NewValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Mono's registry keeps one copy of a key's values in a process while a handle to it is
        /// open, and a flush writes that whole copy back. Closing the key's handles writes out what
        /// this program changed, and the next read loads what another program (the service, the
        /// configuration program, installutil) wrote.
        /// </summary>
        public static void RegistryRefresh(string SubKey)
        {
            // Opens the key read-only, then writable, closing each handle at once; nothing is read
            // or written through either handle.
            using (Registry.LocalMachine.OpenSubKey(SubKey)) { }
            using (Registry.LocalMachine.OpenSubKey(SubKey, true)) { }
        }

        /// <summary>
        /// Returns the open command key of the folder menu entry, or null when it is missing or
        /// cannot be opened. The caller owns the handle and must dispose it.
        /// </summary>
        public static RegistryKey GetFolderContextKey(string AppName, bool WriteAccess = false)
        {
            try
            {
                // find context menu item under directories and return value
                return Registry.ClassesRoot.OpenSubKey("Directory\\shell\\" + AppName + "\\command", WriteAccess);

            }
            catch
            {
                return null;
            }
        }

        public static string FolderContextCommand(string AppName)
        {
            // find context menu item under directories and return value
            //
            string retVal = string.Empty;
            try
            {
                using (RegistryKey command = GetFolderContextKey(AppName, false))
                {

                    if (command != null)
                    {
                        // The command line is the key's default value, named by the empty string.
                        // A missing key or value leaves the result empty.
                        retVal = command.GetValue("").ToString();
                    }
                }


            }
            catch
            {
            }

            return retVal;

        }

        public static bool FolderContextMenuExists(string AppName)
        {
            bool retVal = false;
            // find context menu item under directories and return value
            try
            {
                using (RegistryKey command = GetFolderContextKey(AppName, false))
                {
                    if (command != null)
                    {
                        retVal = true;

                    }
                }
            }
            catch
            {

            }

            return retVal;
        }

        /// <summary>
        /// Returns true both after removing the entry and when there was none to remove; false only
        /// when the registry throws.
        /// </summary>
        public static bool DeleteFolderContextMenu(string AppName)
        {
            bool retVal = false;
            // find context menu item under directories and return value
            try
            {

                if (FolderContextMenuExists(AppName))
                {
                    using (RegistryKey shellStructures = Registry.ClassesRoot.OpenSubKey(@"Directory\shell\", true))
                    {
                        if (shellStructures != null)
                        {
                            shellStructures.DeleteSubKeyTree(AppName);
                        }
                    }
                }

                retVal = true;
            }
            catch
            {

            }

            return retVal;



        }



        public static bool AddFolderContextMenu(string description, string AppName, string commandline)
        {
            // add a new top level menu item with the specified command

            bool retVal = false;

            // keep it up to date...

            try
            {
                // An entry whose command already matches, ignoring case, is left as it is.
                // Otherwise the whole AppName subtree is deleted and rebuilt, with the description
                // as the menu text and the command line in its command subkey.
                using (RegistryKey command = GetFolderContextKey(AppName, false))
                {
                    if (command != null)
                    {
                        if (command.ValueCount > 0 && String.Compare(commandline, command.GetValue("").ToString(), true) == 0)
                        {
                            retVal = true;
                        }
                    }
                    if (!retVal)
                    {
                        using (var structures = Registry.ClassesRoot.OpenSubKey(@"Directory\shell\" + AppName, true))
                        {
                            if (structures != null)
                            {

                                Registry.ClassesRoot.DeleteSubKeyTree(@"Directory\shell\" + AppName);
                            }
                        }

                        using (var structures = Registry.ClassesRoot.CreateSubKey(@"Directory\shell\" + AppName))
                        {
                            structures.SetValue("", description);
                            using (RegistryKey structurekey = structures.CreateSubKey("command"))
                            {
                                structurekey.SetValue("", commandline);
                            }
                        }

                        retVal = true;
                    }
                }


            }
            catch
            {

            }

            return retVal;

        }
        public static bool AssociateFileExt(string extension, string progID, string description, string icon, string application)
        {


            // A missing leading dot is added, so pdf becomes .pdf.
            if (extension.Substring(0, 1) != ".")
                extension = "." + extension;

            // is it already there?
            if (FileExtIsAssociated(extension, progID))
                return true;

            try
            {
                // create an association between the extension and a program, then define the program		
                Registry.ClassesRoot.CreateSubKey(extension).SetValue("", progID);
                if (progID != null && progID.Length > 0)
                {
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progID))
                    {
                        if (description != null)
                            key.SetValue("", description);
                        if (icon != null)
                            key.CreateSubKey("DefaultIcon").SetValue("", Files.GetShortPathName(icon));
                        // The open command passes the opened file to the application as a quoted
                        // %1 argument.
                        if (application != null)
                            key.CreateSubKey(@"Shell\Open\Command").SetValue("", Files.GetShortPathName(application) + " \"%1\"");
                    }

                    // remove the user's explorer choice for this extension
                    RegistryKey userKey = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + extension);
                    userKey.DeleteSubKey(@"UserChoice", false);
                    userKey.Close();

                    // tell explorer the file association has been changed
                    SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, 0, 0);

                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// With no progID, the answer is whether the extension key exists. Otherwise it is whether
        /// a subkey named progID exists under that extension key. When the extension key itself is
        /// missing, the call on the null key throws and the catch returns false.
        /// </summary>
        public static bool FileExtIsAssociated(string extension, string progID = null)
        {
            try
            {
                if (extension.Substring(0, 1) != ".")
                    extension = "." + extension;

                using (RegistryKey keyEXT = Registry.ClassesRoot.OpenSubKey(extension,false))
                {
                    if (progID == null)
                        return keyEXT != null;
                    else
                    {
                        using (RegistryKey keyProg = keyEXT.OpenSubKey(progID,false))
                        {
                            return keyProg != null;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}

using System;
using Microsoft.Win32;

namespace LanleTor
{ 
  /// <summary>
  /// Summary description for CRegistry.
  /// </summary>
  public abstract class CRegistry
  {
    #region ENUMERATIONS

    /// <summary>
    /// Keys branches
    /// </summary>
    public enum HKeyEnum 
    {
      /// <summary>
      /// Class root
      /// </summary>
      HKEY_CLASSES_ROOT,
      /// <summary>
      /// Current user
      /// </summary>
      HKEY_CURRENT_USER,
      /// <summary>
      /// Local machine
      /// </summary>
      HKEY_LOCAL_MACHINE
    }
    #endregion ENUMERATIONS

    #region GENERAL FUNCTIONS

    /// <summary>
    /// Save value to registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    public static void SaveRegistryKey(HKeyEnum HKey, string sPath, string sValue, object Data)
    {
      // Writer for any value type; the registry kind is inferred from the runtime type of Data.
      // The key is created if missing, so every path segment is made along the way.
      RegistryKey rgKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          // CreateSubKey returns the key already open for writing, and OpenSubKey then replaces
          // that handle without closing it. Removing the second line still leaves a writable key.
          rgKey = Registry.LocalMachine.CreateSubKey(sPath);
          rgKey = Registry.LocalMachine.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          rgKey = Registry.CurrentUser.CreateSubKey(sPath);
          rgKey = Registry.CurrentUser.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          rgKey = Registry.ClassesRoot.CreateSubKey(sPath);
          rgKey = Registry.ClassesRoot.OpenSubKey(sPath, true);
          break;
      }
      // A null Data still creates the key but writes no value, so callers can use this to make an
      // empty key.
      if (Data != null) 
      {
        // An HKeyEnum outside the three cases leaves rgKey null and throws NullReferenceException
        // here.
        rgKey.SetValue(sValue, Data);
      }
    }

    /// <summary>
    /// Get value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <returns>Retrieved value, sets to null if value missing</returns>
    public static object GetRegistryKey(HKeyEnum HKey, string sPath, string sValue)
    {
      return GetRegistryKey(HKey, sPath, sValue, null);
    }

    /// <summary>
    /// Get value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <param name="DefaultValue">Value to be returned if value not found</param>
    /// <returns>Retrieved value, sets to null if value missing</returns>
    public static object GetRegistryKey(HKeyEnum HKey, string sPath, string sValue, object DefaultValue)
    {
      // Never creates the key. A missing key and a missing value both give DefaultValue, so the
      // caller cannot tell them apart.
      RegistryKey objKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          objKey = Registry.LocalMachine.OpenSubKey(sPath);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          objKey = Registry.CurrentUser.OpenSubKey(sPath);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          objKey = Registry.ClassesRoot.OpenSubKey(sPath);
          break;
      }
      if (objKey == null)
      {
        return DefaultValue;
      }
      Object objReturnValue = objKey.GetValue(sValue);
      // A stored value is returned as the registry gives it, e.g. a DWORD comes back as Int32 and
      // a multi-string as String[], not converted to DefaultValue's type.
      return objReturnValue == null ? DefaultValue : objReturnValue;
    }

    #endregion GENERAL FUNCTIONS

    #region STRING VALUES

    /// <summary>
    /// Save string value to registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    public static void SetStringKeyValue(HKeyEnum HKey, string sPath, string sValue, string sData) 
    {
      // As in SaveRegistryKey, local machine, current user and classes root are all handled.
      RegistryKey rgKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          rgKey = Registry.LocalMachine.CreateSubKey(sPath);
          rgKey = Registry.LocalMachine.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          rgKey = Registry.CurrentUser.CreateSubKey(sPath);
          rgKey = Registry.CurrentUser.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          rgKey = Registry.ClassesRoot.CreateSubKey(sPath);
          rgKey = Registry.ClassesRoot.OpenSubKey(sPath, true);
          break;
      }
      // A null sData reaches SetValue unchecked and throws, because there is no null guard here.
      rgKey.SetValue(sValue,sData);
    }


    /// <summary>
    /// Get string value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <returns>String value. Empty string if value missing.</returns>
    public static String GetStringKeyValue(HKeyEnum HKey, string sPath, string sValue)
    {
      return GetStringKeyValue(HKey, sPath, sValue, String.Empty);
    }

    /// <summary>
    /// Get string value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <param name="sDefaultValue">Value to be returned if value not found</param>
    /// <returns>String value. Default value if nothing found.</returns>
    public static string GetStringKeyValue(HKeyEnum HKey, string sPath, string sValue, string sDefaultValue)
    {
      RegistryKey objKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          objKey = Registry.LocalMachine.OpenSubKey(sPath);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          objKey = Registry.CurrentUser.OpenSubKey(sPath);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          objKey = Registry.ClassesRoot.OpenSubKey(sPath);
          break;
      }
      if (objKey == null)
      {
        return sDefaultValue;
      }
      Object objReturnValue = objKey.GetValue(sValue);
      // ToString on a multi-string or binary value gives the array type name, not its contents.
      return objReturnValue == null ? sDefaultValue :  objReturnValue.ToString();
    }
    #endregion STRING VALUES

    #region INTEGER VALUES

    /// <summary>
    /// Get integer value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <returns>Integer. Default value if value missing.</returns>
    public static Int32 GetIntKeyValue(HKeyEnum HKey, string sPath, string sValue, Int32 iDefValue)
    {
      // A missing key leaves objKey null and returns iDefValue silently.
      RegistryKey objKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          objKey = Registry.LocalMachine.OpenSubKey(sPath,false);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          objKey = Registry.CurrentUser.OpenSubKey(sPath,false);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          objKey = Registry.ClassesRoot.OpenSubKey(sPath,false);
          break;
      }
      if (objKey == null)
      {
        return iDefValue;
      }
      Object objReturnValue = objKey.GetValue(sValue);
      // Convert.ToInt32 accepts a DWORD directly and parses a string value, e.g. "42" gives 42. A
      // non-numeric string throws FormatException, and a QWORD above Int32.MaxValue throws
      // OverflowException.
      return objReturnValue == null ? iDefValue :  Convert.ToInt32(objReturnValue);
    }

    /// <summary>
    /// Get integer value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <returns>Integer. Zero if value missing.</returns>
    public static Int32 GetIntKeyValue(HKeyEnum HKey, string sPath, string sValue)
    {
      return GetIntKeyValue(HKey, sPath, sValue, 0);
    }
    
    /// <summary>
    /// Save integer value to registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    public static void SetIntKeyValue(HKeyEnum HKey, string sPath, string sValue, Int32 iData) 
    {
      // HKEY_CLASSES_ROOT is handled as in SaveRegistryKey.
      RegistryKey rgKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          rgKey = Registry.LocalMachine.CreateSubKey(sPath);
          rgKey = Registry.LocalMachine.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          rgKey = Registry.CurrentUser.CreateSubKey(sPath);
          rgKey = Registry.CurrentUser.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          rgKey = Registry.ClassesRoot.CreateSubKey(sPath);
          rgKey = Registry.ClassesRoot.OpenSubKey(sPath, true);
          break;
      }
      // Stored as a DWORD, so GetIntKeyValue reads it back without parsing.
      rgKey.SetValue(sValue,iData);
    }
    #endregion INTEGER VALUES

    #region BOOLEAN VALUES
    
    /// <summary>
    /// Get boolean value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <returns>Boolean. Default value if value missing.</returns>
    public static Boolean GetBoolKeyValue(HKeyEnum HKey, String sPath, String sValue, Boolean bDefValue)
    {
      // A missing key falls through to bDefValue, as in the integer reader.
      RegistryKey objKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          objKey = Registry.LocalMachine.OpenSubKey(sPath, false);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          objKey = Registry.CurrentUser.OpenSubKey(sPath, false);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          objKey = Registry.ClassesRoot.OpenSubKey(sPath, false);
          break;
      }
      if (objKey == null)
      {
        return bDefValue;
      }
      Object objReturnValue = objKey.GetValue(sValue);
      // A DWORD becomes true for any non-zero number. A string value must be "True" or "False",
      // any case; "1" or "yes" throws FormatException.
      return objReturnValue == null ? bDefValue :  Convert.ToBoolean(objReturnValue);
    }

    /// <summary>
    /// Get boolean value from registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    /// <returns>Boolean. False if value missing.</returns>
    public static Boolean GetBoolKeyValue(HKeyEnum HKey, string sPath, string sValue)
    {
      return GetBoolKeyValue(HKey, sPath, sValue, false);
    }
    
    /// <summary>
    /// Save boolean value to registry
    /// </summary>
    /// <param name="HKey">Key branch to use</param>
    public static void SetBoolKeyValue(HKeyEnum HKey, string sPath, string sValue, Boolean bData)
    {
      // HKEY_CLASSES_ROOT is handled as in SaveRegistryKey.
      RegistryKey rgKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          rgKey = Registry.LocalMachine.CreateSubKey(sPath);
          rgKey = Registry.LocalMachine.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          rgKey = Registry.CurrentUser.CreateSubKey(sPath);
          rgKey = Registry.CurrentUser.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          rgKey = Registry.ClassesRoot.CreateSubKey(sPath);
          rgKey = Registry.ClassesRoot.OpenSubKey(sPath, true);
          break;
      }
      // The boolean is boxed and stored as a string, so reading it back goes through the string
      // branch of Convert.ToBoolean.
      rgKey.SetValue(sValue,bData);
    }
    #endregion BOOLEAN VALUES
   
    #region KEY DELETION
    /// <summary>
    /// Remove key
    /// </summary>
    public static void DeleteRegistryKey(HKeyEnum HKey, string sKey)
    {
      // The false argument makes a missing key a no-op rather than an exception. A key that still
      // has subkeys throws InvalidOperationException.
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          Registry.LocalMachine.DeleteSubKey(sKey, false);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          Registry.CurrentUser.DeleteSubKey(sKey, false);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          Registry.ClassesRoot.DeleteSubKey(sKey, false);
          break;
      }
    }


    /// <summary>
    /// Remove key value
    /// </summary>
    public static void DeleteRegistryValue(HKeyEnum HKey, string sPath, string sValue)
    {
      // A missing key is ignored, but a missing value under an existing key makes DeleteValue
      // throw ArgumentException.
      RegistryKey objKey = null;
      switch(HKey)
      {
        case HKeyEnum.HKEY_LOCAL_MACHINE:
          objKey = Registry.LocalMachine.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CURRENT_USER:
          objKey = Registry.CurrentUser.OpenSubKey(sPath, true);
          break;
        case HKeyEnum.HKEY_CLASSES_ROOT:
          objKey = Registry.ClassesRoot.OpenSubKey(sPath, true);
          break;
      }
      if (objKey != null)
      {
        objKey.DeleteValue(sValue);
      }
    }
    #endregion KEY DELETION
  }
}

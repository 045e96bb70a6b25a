using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using Microsoft.Win32;
using ManagedJClient;
using Simple.Settings.Import;

namespace ImportContentverse
{
    /// <summary>
    /// Settings link for a Contentverse server. It logs in on demand, reads document types and
    /// index fields, and logs out again after each lookup.
    /// </summary>
    public class SettingsLink : ISettingsLink
    {
        #region Variables

        Dictionary<string, string> _ServerSettings;
        List<DocField> _FieldList;
        List<DocType> _DocTypes;
        private string sAppPath;
        private string sCacheFolder;
        private string sLogFileName;
        private string SLibPath;
        private string jrepath;
        private string SysPath;
        private int nSessionId;
        private ArrayList listOfValues;
        private VWJClient client;
        #endregion

        #region Interface Implementations

        /// <summary>
        /// Dictionary of settings name/value pairs which are used for import.
        /// </summary>
        public Dictionary<string, string> ServerSettings { get => _ServerSettings; set => _ServerSettings = value; }

        /// <summary>
        /// List of <see cref="DocField"/> values which might be bound to one of the columns in the data files
        /// A plugin must add at least one entry to this field list
        /// </summary>
        public List<DocField> FieldList { get => _FieldList; set => _FieldList = value; }

        /// <summary>
        /// List of document types supported by the back-end application
        /// A back-end plugin can optionally provide a list of document types to use during import.
        /// </summary>
        public List<DocType> DocTypes { get => _DocTypes; set => _DocTypes = value; }
        /// <summary>
        /// The selected document type from EdocFolder list.
        /// </summary>
        public int SelectedType { get; set; }
        /// <summary>
        /// ServerID - ip of the server to connect.
        /// </summary>
        public string ServerID { get; set; }
        /// <summary>
        /// DatabaseID - cabinet name to connect.
        /// </summary>
        public string DatabaseID { get; set; }
        /// <summary>
        /// UserName - for connecting to the ServerID to get information.
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// Password of the user to connect to the ServerID.
        /// </summary>
        public SecureString Password { get; set; }

        #endregion
        #region Constructor

        public SettingsLink()
        {
            // The cache folder and log file live in a writable per-app data folder, not under the
            // install path.
            sCacheFolder = Simple.FileFunctions.Folders.GetWritableAppDataPath("Contentverse");
            sLogFileName = System.IO.Path.Combine(sCacheFolder, "LogCsharp.txt");
            // The install folder is read from HKLM. The Lib, Jre and System paths are built below
            // it, for example AppPath C:\CV gives C:\CV\Lib. Without the key or value they are
            // relative (Lib, Jre, System).
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Computhink\Contentverse\GENERAL"))
            {
                sAppPath = (key?.GetValue("AppPath", sAppPath) ?? string.Empty).ToString();
            }
            SLibPath = System.IO.Path.Combine(sAppPath, "Lib");
            jrepath = System.IO.Path.Combine(sAppPath, "Jre");
            SysPath = System.IO.Path.Combine(sAppPath, "System");
            client = null;
            nSessionId = 0;
            listOfValues = new ArrayList();
        }

        #endregion
        #region Public Methods

        public void ConnectToServer()
        {
            // The client is created once and kept for later logins.
            if(client == null)
            client = new VWJClient(sCacheFolder, sLogFileName, SLibPath, jrepath, SysPath);
            // A session id of 0 means there is no open session. A nonzero id is reused without
            // logging in again.
            if (nSessionId == 0)
            {
                cvServer = ServerID;
                cvRoom = DatabaseID;
                try
                {
                    // The password is turned into a plain string only for this call.
                    nSessionId = (client.login(cvServer, cvRoom, UserID.ToString(), SecureStringToString(Password)));
                }
                catch (VWCException e)
                {
                    string error = e.GetErrorDescription();
                    // Only the server's error description is kept, and the original exception type
                    // is lost.
                    throw new Exception(error);
                }

            }
        }
        string cvServer = string.Empty, cvRoom = string.Empty;
        /// <summary>
        /// Load list of document types from the back-end application.
        /// If the backed supports document types, you must set <see cref="DocTypes"/> to a non-null value inside this method.
        /// </summary>
        public bool GetDocTypeList()
        {
            try
            {
                ConnectToServer();
                if (nSessionId != 0)
                {
                    JVWDocTypeArray jdoctypearray = client.getDocTypes(nSessionId);
                    listOfValues.Clear();
                    DocTypes = new List<DocType>();
                    for (int i = 0; i < jdoctypearray.getSize(); i++)
                    { 
                        JVWDocType jdoctype = jdoctypearray.GetAt(i);
                        // The id is stored as text and parsed back with Int32.Parse in
                        // GetFieldList.
                        listOfValues.Add(jdoctype.getId().ToString());
                        var doctype = new DocType();
                        doctype.TypeName = jdoctype.getName().ToString();
                        doctype.TypeNumber = jdoctype.getId();
                        DocTypes.Add(doctype);
                        
                    }

                    // The array is freed only when it holds at least one type.
                    if (jdoctypearray.getSize() > 0)
                    {
                        client.FreeDocTypes(jdoctypearray);
                    }
                    // Each lookup ends with a logout and resets the session to 0, so the next call
                    // to ConnectToServer logs in again.
                    client.logout(nSessionId);
                    nSessionId = 0;
                    return true;
                }
                // False means login did not produce a session id.
                return false;

            }
            catch (VWCException e)
            {
                throw new Exception(e.GetErrorDescription());
            }
        }

        /// <summary>
        /// Load the list of fields available for the current document type or document class.
        /// You must populate the <see cref="FieldList"/> inside this method, and return the appropriate <see cref="DocField"/> objects.
        /// </summary>
        public bool GetFieldList()
        {
            FieldList = new List<DocField>();
            try
            {
                ConnectToServer();
                // listOfValues and DocTypes are filled together by GetDocTypeList, so index i in
                // both means the same type. SelectedType must index both lists. If it is out of
                // range, the exception is not a VWCException and passes through unwrapped.
                JVWDocType type = new JVWDocType(Int32.Parse((string)listOfValues[SelectedType]), DocTypes[SelectedType].TypeName);
                int hresult = client.getDocTypeIndices(nSessionId, type);
                // A zero result means the indices were read into type. On any other value
                // ServerSettings is left as it was, FieldList stays empty and the method returns
                // false.
                if (hresult == 0)
                {
                    {
                        // A fresh dictionary is built on each successful call, so the Add calls
                        // cannot hit duplicate keys. Any earlier settings are dropped.
                        this.ServerSettings = new Dictionary<string, string>();
                        this.ServerSettings.Add("DocType", DocTypes[SelectedType].TypeName);
                        this.ServerSettings.Add("AutoCreateSubFolders", "True");
                        this.ServerSettings.Add("AppendToExistingFile", "True");
                        this.ServerSettings.Add("DeleteOriginalImages", "True");
                        this.ServerSettings.Add("CreateFolderOnServer", "True");
                        
                        JVWIndex index;
                        JVWIndexArray indexArray = type.getIndices();
                        for (int j = 0; j < indexArray.getSize(); j++)
                        {
                            index = indexArray.GetAt(j);
                            var field = new DocField();
                            field.FieldName = index.getName();
                            // Index data types are not read, so every field has an empty type.
                            field.FieldType = "";
                            this.FieldList.Add(field);
                        }
                    }
                }
                client.logout(nSessionId);
                nSessionId = 0;
                return hresult == 0;
            }
            catch (VWCException e)
            {
                throw new Exception(e.GetErrorDescription());
            }
        }
        private JVWIndexArray GetIndexArray(string dtName, int dtId)
        {
            JVWDocType type = new JVWDocType(dtId, dtName);
            return type.getIndices();
        }
        string SecureStringToString(SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                // The unmanaged copy is zeroed and freed in finally, even when the conversion
                // throws.
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Method to convert a string to as SecureString
        /// </summary>
        public SecureString ToSecureString(string Source)
        {
            // Null, empty or whitespace-only input gives null, not an empty SecureString.
            if (string.IsNullOrWhiteSpace(Source))
                return null;
            else
            {
                var Result = new SecureString();
                foreach (char c in Source.ToCharArray())
                    Result.AppendChar(c);
                return Result;
            }
        }
        /// <summary>
        /// Forces all assemblies with short names matching <i>shortName</i> to bind to an assembly of version
        /// <i>targetVersion</i>, instead of the version they were compiled against.
        /// </summary>
        /// <param name="shortName"></param>
        /// <param name="targetVersion"></param>
        public static void RedirectAssembly( string shortName, System.Version targetVersion, string publicKeyToken )
        {
            ResolveEventHandler handler = null;

            handler = (sender, args) => 
            {
                AssemblyName aname = new AssemblyName( args.Name );
                


                // Returning null leaves other names to any other handlers or to the normal load
                // failure.
                if( aname.Name != shortName )
                    return null;
                
                Simple.FileFunctions.Diag.Verbose("Redirecting assembly load of "
                        + args.Name
                        + ",\tloaded by "
                        + (args.RequestingAssembly == null ? "(unknown)" : args.RequestingAssembly.FullName ) );

                aname.Version = targetVersion;
                // A throwaway assembly name is parsed only to turn the hex token text into the
                // byte array that SetPublicKeyToken needs.
                aname.SetPublicKeyToken( new AssemblyName("x, PublicKeyToken=" + publicKeyToken).GetPublicKeyToken( ) );
                // The redirect always targets the neutral culture, whatever culture was requested.
                aname.CultureInfo = CultureInfo.InvariantCulture;
                
                // The handler unhooks itself before loading, so it acts only once. If the
                // redirected load fails again, it is not re-entered for the same name.
                AppDomain.CurrentDomain.AssemblyResolve -= handler;

                return Assembly.Load(aname);
            };
            
            AppDomain.CurrentDomain.AssemblyResolve += handler;
        }
        #endregion

    }
}

/*
 * Reads and writes application settings in the Windows registry under Software\<app>\<section> and
 * exposes each one as a property, normally through a lazily created shared instance. String
 * properties cache the first value read in a field, with null meaning unread, while most bool
 * properties read the registry again on every get. Properties read through LMGetStringSetting look
 * in the current-user hive first and then the local-machine hive; their setters write the machine
 * hive and remove any per-user copy, or write the user hive when the machine write fails. CU
 * helpers touch only the current-user hive. The SMTP password is stored encrypted through
 * EncryptionUtility and decrypted on first read.
 */
using System;
using Microsoft.Win32;
using System.IO;
using SimpleCoverSheetShared;

namespace BarcodeConfigurator
{
    public class RegSettings
    {
        /// <summary>
        /// Each RegSettings gets one EncryptionUtility with the default key and IV; only SMTPPass
        /// uses it, so a stored password decrypts only with those same defaults.
        /// </summary>
        EncryptionUtility encryption = new EncryptionUtility();
        /// <summary>
        /// volatile keeps the unlocked read in Instance from seeing the reference before the
        /// constructor has finished.
        /// </summary>
        private static volatile RegSettings instance;
        /// <summary>
        /// Lock object used only by Instance to serialise the first construction.
        /// </summary>
        private static object syncRoot = new Object();

        #region Registry Variables

        #region JalnoNix Registry Values

        /// <summary>
        /// Cache fields are shared by each getter and setter: a setter overwrites the field and the
        /// registry together, and nothing else refreshes a filled field, so later registry edits
        /// made elsewhere are not seen by this instance.
        /// </summary>
        private string _appName;
        private string _appSendName;
        private string _appUrlSupport;
        private string _appUrlMain;
        private string _appUrlOrder;
        private string _appUrlUpdate;
        private string _appEmailMain;
        private string _appEmailSupport;
        private string _appPhoneMain;
        private string _appPhoneSupport;
        private string _defaultConfigFolder;
        private string _defaultInputFolder;
        private string _defaultOutputFolder;
        private string _defaultLogFolder;
        private string _defaultBackupFolder;
        private string _defaultTempFolder;
        private string _adminPW;
        private bool _enableFileSending;
        private bool _showOpen;
        private int _burnAnno;
        private bool _extUpperCase;
        private bool _disableMaxRecs;
        private int _JPEGQuality;
        private bool _imprintFirstPage;
        private string _stopFile;
        private bool _OCRSaveZones;
        private bool _removeEmpty;
        private bool _PDFA;
        private bool _fastTwain;
        private bool _useDBStreams;
        private string _extractZones;
        private bool _imprintAnno;
        private bool _saveAllFirst;
        private string _sendServiceProject;

        #endregion

        #region Simple Cover Sheet Registry Values

        /// <summary>
        /// These start true, but every getter overwrites them from the registry before returning,
        /// so the initial values are never returned.
        /// </summary>
        private bool _showCode128ChecksumWarning = true;
        private bool _showCode39Warning = true;
        private bool _showCode39ExtendedWarning = true;
        private bool _showCode39ChecksumWarning = true;

        #endregion

        #region Simple Send Registry Values

        /// <summary>
        /// SMTP fields mirror the current-user MailOptions values; _smtpPort uses 0 rather than
        /// null to mean unread.
        /// </summary>
        private bool _useSMTP;
        private string _smtpServer;
        private int _smtpPort;
        private bool _smtpUseSSL;
        private string _smtpUser;
        private string _smtpPass;
        private string _smtpFrom;
        private bool _debugSimpleSend;
        private string _sendDebugLog;

        #endregion

        #endregion

        #region Constructors, Destructors & Singleton Methods

        #region Get_Instance
        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static RegSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new RegSettings();
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// The constructor is public, so separate instances can also be made; each keeps its own
        /// caches, and a value set through one is not seen by another that has already cached it.
        /// </summary>
        public RegSettings()
        { }

        #endregion

        #region Public Properties

        #region App Information Properties

        /// <summary>
        /// Property to return the Name of the Application
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Name of the Application
        /// </remarks>
        public string Name
        {
            get
            {
                // null means not yet read. The first get checks the per-user value, then the
                // machine value, then falls back to "JalnoNix". Later gets return the cache.
                // The other cached string getters follow the same pattern.
                if (_appName == null)
                {
                    _appName = LMGetStringSetting("JalnoNix", "Registration", "OEMIndexName", "JalnoNix");
                }
                return _appName;
            }
            set
            {
                _appName = value;
                // The cache is updated before the write, and LMSetStringSetting swallows its
                // errors, so even when both hives refuse the write the new value stays in effect
                // for this instance; every setter here works this way.
                LMSetStringSetting("JalnoNix", "Registration", "OEMIndexName", _appName);
            }
        }

        /// <summary>
        /// Property to return the Name of the 'folder/object' Application
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Name of the 'folder/object' Application
        /// </remarks>
        public string SendName
        {
            get
            {
                if (_appSendName == null)
                {
                    // Same pattern as Name in the Registration section; only the value name and
                    // fallback differ.
                    _appSendName = LMGetStringSetting("JalnoNix", "Registration", "OEMSendName", "SimpleSend");
                }
                return _appSendName;
            }
            set
            {
                _appSendName = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMSendName", _appSendName);
            }
        }
        #endregion

        #region SimpleCoverSheet Barcode Properties

        public bool ShowCode128ChecksumWarning
        {
            get
            {

                // Read again on every get, so a registry change shows up at once;
                // Convert.ToBoolean accepts True or False in any case and throws FormatException
                // on any other text.
                _showCode128ChecksumWarning = Convert.ToBoolean(CUGetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode128ChecksumWarning", "True"));
               
                return _showCode128ChecksumWarning;
            }
            set
            {
                _showCode128ChecksumWarning = value;
                // bool.ToString writes True or False, which the getter parses back.
                CUSetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode128ChecksumWarning", _showCode128ChecksumWarning.ToString());
            }
        }
        public bool ShowCode39Warning
        {
            get
            {

                // Same per-user, read-every-get pattern; a missing section or value yields the
                // True default.
                _showCode39Warning = Convert.ToBoolean(CUGetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode39Warning", "True"));

                return _showCode39Warning;
            }
            set
            {
                _showCode39Warning = value;
                CUSetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode39Warning", _showCode39Warning.ToString());
            }
        }
        public bool ShowCode39ExtendedWarning
        {
            get
            {

                _showCode39ExtendedWarning = Convert.ToBoolean(CUGetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode39ExtendedWarning", "True"));

                return _showCode39ExtendedWarning;
            }
            set
            {
                _showCode39ExtendedWarning = value;
                CUSetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode39ExtendedWarning", _showCode39ExtendedWarning.ToString());
            }
        }
        public bool ShowCode39ChecksumWarning
        {
            get
            {

                _showCode39ChecksumWarning = Convert.ToBoolean(CUGetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode39ChecksumWarning", "True"));

                return _showCode39ChecksumWarning;
            }
            set
            {
                _showCode39ChecksumWarning = value;
                CUSetStringSetting("SimpleCoverSheet", "BarcodeSettings", "ShowCode39ChecksumWarning", _showCode39ChecksumWarning.ToString());
            }
        }


        #endregion

        #region SimpleSend_Debug Properties

        public bool SendDebug
        {
            get
            {

                // Only a true value is cached: once true, no further reads happen, but while false
                // each get reads again, so switching debugging on in the registry takes effect
                // without a restart, while switching it off there does not.
                if (_debugSimpleSend)
                {
                    return _debugSimpleSend;
                }
                else
                {
                    _debugSimpleSend = Convert.ToBoolean(LMGetStringSetting("SimpleSend", "Debug", "DebugSend", "False"));
                    return _debugSimpleSend;
                }
            }
            set
            {
                _debugSimpleSend = value;
                // Written through LMSetStringSetting, so when the machine write works the flag
                // applies to every user who has no per-user copy of DebugSend.
                LMSetStringSetting("SimpleSend", "Debug", "DebugSend", _debugSimpleSend.ToString());
            }
        }
	
        public string SendDebugLog
        {
            get
            {
                if (_sendDebugLog == null)
                {
                    // The default is cached like a found value, since only null triggers a read,
                    // so the registry is read at most once per instance unless the setter runs.
                    _sendDebugLog = LMGetStringSetting("SimpleSend", "Debug", "LogFile", "");
                }
                return _sendDebugLog;
            }
            set
            {
                _sendDebugLog = value;
                LMSetStringSetting("SimpleSend", "Debug", "LogFile", _sendDebugLog);
            }
        }

        #endregion

        #region App Settings Properties

        /// <summary>
        /// Property to return the Support URL
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Support URL
        /// </remarks>
        public string URLSupport
        {
            get
            {
                if (_appUrlSupport == null)
                {
                    // The fallback link, and those of URLMain, URLOrder and URLUpdate, apply only
                    // when neither hive holds the value.
                    _appUrlSupport = LMGetStringSetting("JalnoNix", "Registration", "OEMURLSupport", "http://www.vendor.example/support.asp");
                }
                return _appUrlSupport;
            }
            set
            {
                _appUrlSupport = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMURLSupport", _appUrlSupport);
            }
        }
        /// <summary>
        /// Property to return the Main URL
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Main URL
        /// </remarks>
        public string URLMain
        {
            get
            {
                if (_appUrlMain == null)
                {
                    _appUrlMain = LMGetStringSetting("JalnoNix", "Registration", "OEMURLMain", "http://www.vendor.example/");
                }
                return _appUrlMain;
            }
            set
            {
                _appUrlMain = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMURLMain", _appUrlMain);
            }
        }
        /// <summary>
        /// Property to return the Order URL
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Order URL
        /// </remarks>
        public string URLOrder
        {
            get
            {
                if (_appUrlOrder == null)
                {
                    _appUrlOrder = LMGetStringSetting("JalnoNix", "Registration", "OEMURLOrder", "http://www.vendor.example/FindDealer.asp");
                }
                return _appUrlOrder;
            }
            set
            {
                _appUrlOrder = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMURLOrder", _appUrlOrder);
            }
        }
        /// <summary>
        /// Property to return the Update URL
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Update URL
        /// </remarks>
        public string URLUpdate
        {
            get
            {
                if (_appUrlUpdate == null)
                {
                    _appUrlUpdate = LMGetStringSetting("JalnoNix", "Registration", "OEMURLUpdate", "http://www.vendor.example/upgrade.asp");
                }
                return _appUrlUpdate;
            }
            set
            {
                _appUrlUpdate = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMURLUpdate", _appUrlUpdate);
            }
        }
        /// <summary>
        /// Property to return the Main E-Mail Address
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Main E-Mail Address
        /// </remarks>
        public string EmailMain
        {
            get
            {
                if (_appEmailMain == null)
                {
                    // Contact strings follow the same cache-then-registry pattern, with defaults
                    // used only when neither hive has a value.
                    _appEmailMain = LMGetStringSetting("JalnoNix", "Registration", "OEMEMailMain", "info@vendor.example");
                }
                return _appEmailMain;
            }
            set
            {
                _appEmailMain = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMEMailMain", _appEmailMain);
            }
        }
        /// <summary>
        /// Property to return the Support E-Mail Address
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Support E-Mail Address
        /// </remarks>
        public string EmailSupport
        {
            get
            {
                if (_appEmailSupport == null)
                {
                    _appEmailSupport = LMGetStringSetting("JalnoNix", "Registration", "OEMEMailSupport", "support@vendor.example");
                }
                return _appEmailSupport;
            }
            set
            {
                _appEmailSupport = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMEMailSupport", _appEmailSupport);
            }
        }
        /// <summary>
        /// Property to return the Main Support Phone
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Main Support Phone
        /// </remarks>
        public string PhoneMain
        {
            get
            {
                if (_appPhoneMain == null)
                {
                    _appPhoneMain = LMGetStringSetting("JalnoNix", "Registration", "OEMPhoneMain", "(555)555-0100");
                }
                return _appPhoneMain;
            }
            set
            {
                _appPhoneMain = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMPhoneMain", _appPhoneMain);
            }
        }
        /// <summary>
        /// Property to return the Secondary Support Phone
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Secondary Support Phone
        /// </remarks>
        public string PhoneSupport
        {
            get
            {
                if (_appPhoneSupport == null)
                {
                    _appPhoneSupport = LMGetStringSetting("JalnoNix", "Registration", "OEMPhoneSupport", "(555)555-0101");
                }
                return _appPhoneSupport;
            }
            set
            {
                _appPhoneSupport = value;
                LMSetStringSetting("JalnoNix", "Registration", "OEMPhoneSupport", _appPhoneSupport);
            }
        }
        #endregion

        #region Main Profile Settings

        public bool UseSMTP
        {
            get
            {
                // Unlike the string options, UseSMTP and UseSSL read the per-user value again on
                // every get; the false default parses to false.
                _useSMTP = Convert.ToBoolean(CUGetStringSetting("SimpleSend", "MailOptions", "UseSMTP", "false"));
                return _useSMTP;
            }
            set
            {
                _useSMTP = value;
                CUSetStringSetting("SimpleSend", "MailOptions", "UseSMTP", _useSMTP.ToString());
            }
        }

        public string SMTPServer
        {
            get
            {
                if (_smtpServer == null)
                {
                    // MailOptions values live only in the current-user hive, so each Windows user
                    // keeps separate mail settings.
                    _smtpServer = CUGetStringSetting("SimpleSend", "MailOptions", "Server", "");
                }
                return _smtpServer;
            }
            set
            {
                _smtpServer = value;
                // CUSetStringSetting writes only the current-user hive, so mail settings never go
                // through the machine-hive path used by the application options.
                CUSetStringSetting("SimpleSend", "MailOptions", "Server", _smtpServer);
            }
        }

        public int SMTPPort
        {
            get
            {
                // 0 marks unread, so a stored or assigned 0 makes the next get read again;
                // int.Parse throws FormatException on non-numeric text. Example: with no Port
                // value, "25" is parsed and cached as 25.
                if (_smtpPort == 0)
                {
                    _smtpPort = int.Parse(CUGetStringSetting("SimpleSend", "MailOptions", "Port", "25"));
                }
                return _smtpPort;
            }
            set
            {
                _smtpPort = value;
                CUSetStringSetting("SimpleSend", "MailOptions", "Port", _smtpPort.ToString());
            }
        }

        public bool UseSSL
        {
            get
            {
                // Like UseSMTP, this is read per get, and any text other than true or false in
                // some casing throws FormatException.
                _smtpUseSSL = Convert.ToBoolean(CUGetStringSetting("SimpleSend", "MailOptions", "UseSSL", "false"));
                return _smtpUseSSL;
            }
            set
            {
                _smtpUseSSL = value;
                CUSetStringSetting("SimpleSend", "MailOptions", "UseSSL", _smtpUseSSL.ToString());
            }
        }

        public string SMTPUser
        {
            get
            {
                if (_smtpUser == null)
                {
                    _smtpUser = CUGetStringSetting("SimpleSend", "MailOptions", "User", "");
                }
                return _smtpUser;
            }
            set
            {
                _smtpUser = value;
                CUSetStringSetting("SimpleSend", "MailOptions", "User", _smtpUser);
            }
        }

        public string SMTPPass
        {
            get
            {
                // The setter stores Base64 ciphertext; if decoding or decrypting throws for any
                // reason, the raw stored text is returned as the password, so a plain-text stored
                // value comes back unchanged.
                if (_smtpPass == null)
                {
                    try
                    {
                        // An absent value gives an empty string, which decodes to zero bytes and
                        // comes back as an empty string without decryption.
                        _smtpPass = encryption.Decrypt(CUGetStringSetting("SimpleSend", "MailOptions", "Pass", ""));
                    }
                    catch
                    {
                        _smtpPass = CUGetStringSetting("SimpleSend", "MailOptions", "Pass", "");

                    }
                }
                return _smtpPass;
            }
            set
            {
                _smtpPass = value;
                // Encrypt returns Base64 text for the registry, while the cache keeps the plain
                // text.
                CUSetStringSetting("SimpleSend", "MailOptions", "Pass", encryption.Encrypt(_smtpPass));
            }
        }

        public string SMTPFrom
        {
            get
            {
                if (_smtpFrom == null)
                {
                    _smtpFrom = CUGetStringSetting("SimpleSend", "MailOptions", "From", "");
                }
                return _smtpFrom;
            }
            set
            {
                _smtpFrom = value;
                CUSetStringSetting("SimpleSend", "MailOptions", "From", _smtpFrom);
            }
        }


        #endregion

        #region App Options

        #region Folders

        /// <summary>
        /// Property to return a Default Configuration Folder
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Default Configuration Folder
        /// </remarks>
        public string DefaultConfigFolder
        {
            get
            {
                if (_defaultConfigFolder == null)
                {
                    // The default is the Configs folder beside the executing assembly, taken from
                    // StartupPath.
                    _defaultConfigFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Config", StartupPath + @"\Configs");
                }
                return _defaultConfigFolder;
            }
            set
            {
                _defaultConfigFolder = value;
                // Changing this does not clear the Input, Output, Log or Backup caches, so folders
                // already derived from the old config folder keep their values.
                LMSetStringSetting("JalnoNix", "DefaultFolders", "Config", _defaultConfigFolder);
            }
        }
        /// <summary>
        /// Property to return a Default Input Folder
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Default Input Folder
        /// </remarks>
        public string DefaultInputFolder
        {
            get
            {
                if (_defaultInputFolder == null)
                {
                    // Tests the cached field rather than the DefaultConfigFolder property, so the
                    // config folder is considered only if DefaultConfigFolder was read or set
                    // earlier on this instance; while the field is null, Directory.Exists returns
                    // false and the StartupPath-based default is used. Either default applies only
                    // when no registry value exists.
                    if (Directory.Exists(_defaultConfigFolder))
                    {
                        _defaultInputFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Input", _defaultConfigFolder + @"\Input");
                    }
                    else
                    {
                        // Example: with the assembly in C:\App and no stored value, this yields
                        // C:\App\Configs\Input.
                        _defaultInputFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Input", StartupPath + @"\Configs\Input");
                    }
                }
                return _defaultInputFolder;
            }
            set
            {
                _defaultInputFolder = value;
                LMSetStringSetting("JalnoNix", "DefaultFolders", "Input", _defaultInputFolder);
            }
        }
        /// <summary>
        /// Property to return a Default Output Folder
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Default Output Folder
        /// </remarks>
        public string DefaultOutputFolder
        {
            get
            {
                if (_defaultOutputFolder == null)
                {
                    // Same dependence on an earlier DefaultConfigFolder read as
                    // DefaultInputFolder; Log and Backup work the same way.
                    if (Directory.Exists(_defaultConfigFolder))
                    {
                        _defaultOutputFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Output", _defaultConfigFolder + @"\Output");
                    }
                    else
                    {
                        _defaultOutputFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Output", StartupPath + @"\Configs\Output");
                    }
                }
                return _defaultOutputFolder;
            }
            set
            {
                _defaultOutputFolder = value;
                LMSetStringSetting("JalnoNix", "DefaultFolders", "Output", _defaultOutputFolder);
            }
        }
        /// <summary>
        /// Property to return a Default Config Log Folder
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Default Config Log Folder
        /// </remarks>
        public string DefaultLogFolder
        {
            get
            {
                if (_defaultLogFolder == null)
                {
                    if (Directory.Exists(_defaultConfigFolder))
                    {
                        _defaultLogFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Log", _defaultConfigFolder + @"\Logs");
                    }
                    else
                    {
                        _defaultLogFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Log", StartupPath + @"\Configs\Logs");
                    }
                }
                return _defaultLogFolder;
            }
            set
            {
                _defaultLogFolder = value;
                LMSetStringSetting("JalnoNix", "DefaultFolders", "Log", _defaultLogFolder);
            }
        }
        /// <summary>
        /// Property to return a Default Config Backup Folder
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Default Config Backup Folder
        /// </remarks>
        public string DefaultBackupFolder
        {
            get
            {
                if (_defaultBackupFolder == null)
                {
                    if (Directory.Exists(_defaultConfigFolder))
                    {
                        _defaultBackupFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Backup", _defaultConfigFolder + @"\Backup");
                    }
                    else
                    {
                        _defaultBackupFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Backup", StartupPath + @"\Configs\Backup");
                    }
                }
                return _defaultBackupFolder;
            }
            set
            {
                _defaultBackupFolder = value;
                LMSetStringSetting("JalnoNix", "DefaultFolders", "Backup", _defaultBackupFolder);
            }
        }
        /// <summary>
        /// Property to return a Default Config Temp Folder
        /// </summary>
        /// <remarks>
        /// This property is used for getting the Default Config Temp Folder
        /// </remarks>
        public string DefaultTempFolder
        {
            get
            {
                if (_defaultTempFolder == null)
                {
                    // The Temp default sits beside the assembly and does not depend on the config
                    // folder.
                    _defaultTempFolder = LMGetStringSetting("JalnoNix", "DefaultFolders", "Temp", StartupPath + @"\Temp");
                }
                return _defaultTempFolder;
            }
            set
            {
                _defaultTempFolder = value;
                LMSetStringSetting("JalnoNix", "DefaultFolders", "Temp", _defaultTempFolder);
            }
        }
        #endregion

        /// <summary>
        /// Property StopFile
        /// </summary>
        public string StopFileName
        {
            get
            {
                if (_stopFile == null)
                {
                    // Only a file name is stored by default; this class does not combine it with
                    // any folder.
                    _stopFile = LMGetStringSetting("JalnoNix", "Misc", "StopFile", "stopfile.txt");
                }

                return _stopFile;
            }
            set 
            { 
                _stopFile = value;
                LMSetStringSetting("JalnoNix", "Misc", "StopFile", _stopFile);
            }
        }

        /// <summary>
        /// SendServiceProject
        /// </summary>
        public string SendServiceProject
        {
            get
            {
                if (_sendServiceProject == null)
                {
                    _sendServiceProject = LMGetStringSetting("JalnoNix", "Misc", "SendServiceProject", string.Empty);
                }

                return _sendServiceProject;
            }
            set
            {
                _sendServiceProject = value;
                LMSetStringSetting("JalnoNix", "Misc", "SendServiceProject", _sendServiceProject);
            }
        }
        #endregion

        #endregion

        #region User Registry Commands

        #region CUGetStringSetting
        /// <summary>
        /// Values of any registry type come back through ToString, so a DWORD 1 becomes "1"; the
        /// bool properties parse only values stored as the text True or False.
        /// </summary>
        public string CUGetStringSetting(string sAppName, string sSection, string sKey)
        {
            RegistryKey regLocation;
            regLocation = Registry.CurrentUser.OpenSubKey(@"Software\" + sAppName + "\\" + sSection);
            if (regLocation == null)
            {
                return "";
            }
            else
            {
                return regLocation.GetValue(sKey, "").ToString();
            }
        }
        #endregion

        #region CUGetStringSetting
        /// <summary>
        /// The default covers both a missing section and a missing value; this method has no catch,
        /// so any exception from opening or reading reaches the caller, unlike the LM readers.
        /// </summary>
        public string CUGetStringSetting(string sAppName, string sSection, string sKey, string sDefault)
        {
            RegistryKey regLocation;
            regLocation = Registry.CurrentUser.OpenSubKey("Software\\" + sAppName + "\\" + sSection);
            if (regLocation == null)
            {
                return sDefault;
            }
            else
            {
                return regLocation.GetValue(sKey, sDefault).ToString();
            }
        }
        #endregion

        #region CUSetStringSetting
        /// <summary>
        /// Opens the section writable and creates it when it is missing, so first writes succeed;
        /// any exception is swallowed, so a failed write changes only the calling property's cache.
        /// </summary>
        public void CUSetStringSetting(string sAppName, string sSection, string sKey, string sValue)
        {
            try
            {
                RegistryKey regLocation;
                // The second argument opens the key writable, which SetValue needs.
                regLocation = Registry.CurrentUser.OpenSubKey("Software\\" + sAppName + "\\" + sSection, true);
                if (regLocation == null)
                {
                    regLocation = Registry.CurrentUser.CreateSubKey("Software\\" + sAppName + "\\" + sSection);
                }

                regLocation.SetValue(sKey, sValue);
            }
            catch
            { }
        }
        #endregion
        #endregion

        #region Local Machine Registry Commands

        #region LMGetStringSetting
        /// <summary>
        /// Reads only the local-machine hive and returns an empty string for a missing section, a
        /// missing value or any exception.
        /// </summary>
        public string LMGetStringSetting(string sAppName, string sSection, string sKey)
        {
            try
            {
                RegistryKey regLocation;
                regLocation = Registry.LocalMachine.OpenSubKey(@"Software\" + sAppName + "\\" + sSection);
                if (regLocation == null)
                {
                    return "";
                }
                else
                {
                    return regLocation.GetValue(sKey, "").ToString();
                }
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region LMGetStringSetting
        /// <summary>
        /// The current-user hive is checked first and its value returned if present, then the
        /// local-machine hive, then sDefault. Example: a user value X and a machine value Y give X;
        /// a machine value alone gives Y; neither gives sDefault.
        /// </summary>
        public string LMGetStringSetting(string sAppName, string sSection, string sKey, string sDefault)
        {
            // Both hives use the same relative path, Software\<app>\<section>.
            string registrySubKey = @"Software\" + sAppName + "\\" + sSection;

            try
            {
                using (RegistryKey regLocation = Registry.CurrentUser.OpenSubKey(registrySubKey))
                {
                    if (regLocation != null)
                    {
                        object value = regLocation.GetValue(sKey);
                        // GetValue without a default returns null for a missing value, which falls
                        // through to the machine hive instead of returning an empty result.
                        if (value != null)
                        {
                            return value.ToString();
                        }
                    }
                }
            }
            catch { }

            // Errors reading the user hive are ignored, so the machine hive is still tried.
            try
            {
                RegistryKey regLocation = Registry.LocalMachine.OpenSubKey(registrySubKey);
                if (regLocation == null)
                {
                    return sDefault;
                }
                else
                {
                    // GetValue with a default covers a missing value inside an existing section.
                    return regLocation.GetValue(sKey, sDefault).ToString();
                }
            }
            catch
            {
                return sDefault;
            }
        }
        #endregion

        #region LMSetStringSetting
        /// <summary>
        /// Writes the machine hive and, on success, deletes any per-user copy so that the
        /// user-first read in LMGetStringSetting returns the new machine value rather than an older
        /// user value.
        /// </summary>
        public void LMSetStringSetting(string sAppName, string sSection, string sKey, string sValue)
        {
            string registrySubKey = @"Software\" + sAppName + "\\" + sSection;
            bool setTheUser = false;

            try
            {
                RegistryKey regLocation;
                // If opening, creating or writing this key throws, control moves to the outer
                // catch, which sends the value to the user hive.
                regLocation = Registry.LocalMachine.OpenSubKey(registrySubKey, true);
                if (regLocation == null)
                {
                    regLocation = Registry.LocalMachine.CreateSubKey(registrySubKey);
                }

                regLocation.SetValue(sKey, sValue);
                try
                {
                    // A failure to remove the per-user copy is ignored; the machine write has
                    // already succeeded, so setTheUser stays false.
                    using (RegistryKey regCUSettings = Registry.CurrentUser.OpenSubKey(registrySubKey, true))
                    {
                        if (regCUSettings != null && regCUSettings.GetValue(sKey) != null)
                        {
                            regCUSettings.DeleteValue(sKey, false);
                        }
                    }
                }
                catch { }
            }
            catch
            {
                //Ignore error and set the current user below
                setTheUser = true;
            }
            // Only a failed machine write reaches the user-hive write below; after a successful
            // one the method returns here.
            if (!setTheUser)
            {
                return;
            }

            try
            {
                // CreateSubKey also opens an existing key, so this serves first and later writes
                // alike; the value then overrides the machine value for this user on later reads.
                using (RegistryKey regCULocation = Registry.CurrentUser.CreateSubKey(registrySubKey))
                {
                    if (regCULocation != null)
                    {
                        regCULocation.SetValue(sKey, sValue);
                    }
                }
            }
            catch { }
        }
        #endregion

        #endregion

        #region Misc Messages

        private string StartupPath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(@System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase.Substring(8));
            }
        }

        #endregion

    }

}

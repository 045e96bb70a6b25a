/*
 * Holds branding strings (names, URLs, mail addresses, phone numbers) that Initialize reads once
 * from a key under HKEY_LOCAL_MACHINE and keeps in static fields. If the key is missing, built-in
 * defaults are used. The support getters and ApplicationCaption fall back to SharedLocalizer text
 * when the stored value is empty. Initialize must run before those getters. Until it does, the
 * fields are null, so the Length checks throw NullReferenceException and the plain getters return
 * null.
 */
using SimpleCoverSheetShared.Localization;
using Microsoft.Win32;

namespace SimpleCoverSheetShared
{
    public static class COEMLocalizer
    {
        /// <summary>
        /// Uses the registry-derived name when it is non-empty; otherwise uses the shared localized
        /// caption.
        /// </summary>
        public static string ApplicationCaption
        {
            get
            {
                if (m_sApplicationName.Length > 0) return m_sApplicationName;
                return SharedLocalizer.ApplicationCaption;
            }
        }

        public static string ApplicationName
        {
            get { return m_sApplicationName; }
        }


        private static string m_sApplicationName;
        private static string m_sSIApplicationName;
        private static string m_sSupportURL;
        private static string m_sMainURL;
        private static string m_sOrderURL;
        private static string m_sUpdateURL;
        private static string m_sMailMain;
        private static string m_sMailSupport;
        private static string m_sPhoneMain;
        private static string m_sPhoneSupport;

        /// <summary>
        /// Unlike the other getters, this one uses IsNullOrWhiteSpace. It therefore works before
        /// Initialize and returns the built-in index name in that case.
        /// </summary>
        public static string SIApplicationCaption
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(m_sSIApplicationName)) return m_sSIApplicationName;
                return "JalnoNix";
            }
        }

        /// <summary>
        /// An empty string from the registry, or the no-key default of "", selects the localized
        /// support URL.
        /// </summary>
        public static string SupportURL
        {
            get
            {
                if (m_sSupportURL.Length > 0) return m_sSupportURL;
                return SharedLocalizer.AboutForm_SupportURL;
            }
        }

        public static string MainURL 
        {
            get { return m_sMainURL; }
        
        }

        public static string OrderURL
        {
            get { return m_sOrderURL; }

        }        

        public static string UpdateURL 
        {
            get { return m_sUpdateURL; }
        }

        public static string MailMain 
        {
            get { return m_sMailMain; }
        }

        public static string MailSupport 
        {
            get
            {
                if (m_sMailSupport.Length > 0) return m_sMailSupport;
                return SharedLocalizer.AboutForm_SupportEmail;
            }
        }

        public static string PhoneMain 
        {
            get { return m_sPhoneMain; }
        }

        public static string PhoneSupport 
        {
            get
            {
                if (m_sPhoneSupport.Length > 0) return m_sPhoneSupport;
                return SharedLocalizer.AboutForm_SupportPhone;
            }
        }



        /// <summary>
        /// A missing key is not an error: every field is set so that later Length checks see a
        /// non-null value.
        /// </summary>
        public static void Initialize()
        {
            RegistryKey oRegKey = Registry.LocalMachine.OpenSubKey(@"Software\JalnoNix\Registration");

            if (oRegKey == null)
            { // IF NO KEY EXISTS THEN SET TO JALNONIX DEFAULTS
                m_sApplicationName = "SimpleCoversheet";
                m_sSIApplicationName = "JalnoNix";
                m_sSupportURL = "";
                m_sMainURL = "";
                m_sOrderURL = "";
                m_sUpdateURL = "";
                m_sMailMain = "";
                m_sMailSupport = "";
                m_sPhoneMain = "";
                m_sPhoneSupport = "";
                return;
            }

            // Tries OEMCSName and then OEMCoverSheetName; the first non-blank one wins.
            m_sApplicationName = OemName(oRegKey, "SimpleCoversheet", "OEMCSName", "OEMCoverSheetName");
            m_sSIApplicationName = OemName(oRegKey, "JalnoNix", "OEMIndexName");
            // These direct casts are not wrapped in OemName's try/catch. A value of a non-string
            // registry type makes the cast throw out of Initialize.
            m_sSupportURL = (string)oRegKey.GetValue("OEMURLSupport", "");
            m_sMainURL = (string)oRegKey.GetValue("OEMURLMain", "");
            m_sOrderURL = (string)oRegKey.GetValue("OEMURLOrder", "");
            // OEMURLOrderCS overrides OEMURLOrder only when it exists. For example, if only
            // OEMURLOrder holds "a", the field stays "a".
            m_sOrderURL = (string)oRegKey.GetValue("OEMURLOrderCS", m_sOrderURL);
            m_sUpdateURL = (string)oRegKey.GetValue("OEMURLUpdate", "");
            m_sMailMain = (string)oRegKey.GetValue("OEMEMailMain", "");
            m_sMailSupport = (string)oRegKey.GetValue("OEMEMailSupport", "");
            m_sPhoneMain = (string)oRegKey.GetValue("OEMPhoneMain", "");
            m_sPhoneSupport = (string)oRegKey.GetValue("OEMPhoneSupport", "");
        }

        /// <summary>
        /// Reads each value name in order, converts it with ToString, and returns the first result
        /// that is not null or whitespace. Any exception on a name is swallowed and the next name
        /// is tried. If every name fails, sDefault is returned.
        /// </summary>
        private static string OemName(RegistryKey regKey, string sDefault, params string[] valueNames)
        {
            foreach (var name in valueNames)
            {
                try
                {
                    var val = regKey.GetValue(name, null);
                    string s = val == null ? null : val.ToString();
                    if (!string.IsNullOrWhiteSpace(s)) return s;
                }
                catch { }
            }
            return sDefault;
        }
    }
}

// Stand-in for the product's licence library (SimpleRegister.Net). No licence can be registered
// or activated here: the install reports no registration, and every licence and feature check
// refuses. What the programs do with an unregistered install is their own rule. The members are those 010 (ServerLicense.cs) and 006
// (FileClient.cs) call.
namespace SimpleRegister
{
    /// <summary>The programs a licence is checked for.</summary>
    public enum SimpleProgram
    {
        Complete,
        JalnoNixServerProgram
    }

    /// <summary>Licence states (below zero: no usable licence) and the features a licence holds.</summary>
    public enum LicenseType
    {
        Expired = -1,
        Unregistered = 0,
        Trial,
        JalnoNix,
        ServerSoftware,
        AdvancedBarcode,
        SimpleICR,
        SimpleOCR,
        EmailExport,
        CloudOCR,
        QuickBooks,
        SharePoint,
        ISIS,
        Editor,
        FineReaderOCR
    }

    public interface IRegObject
    {
        SimpleProgram ActiveProgram { get; set; }
        string ProgramVersion { get; set; }
        LicenseType CurrentLicense { get; }
        void CheckRegistration();
        bool IsActive(ref LicenseType license);
    }

    /// <summary>The registration object. It finds no valid licence, ever.</summary>
    public class RegObject : IRegObject
    {
        private LicenseType _current = LicenseType.Unregistered;

        public SimpleProgram ActiveProgram { get; set; }

        public string ProgramVersion { get; set; }

        public LicenseType CurrentLicense
        {
            get { return _current; }
        }

        /// <summary>No registration exists for any program.</summary>
        public void CheckRegistration()
        {
            _current = LicenseType.Unregistered;
        }

        /// <summary>No licence or feature is active.</summary>
        public bool IsActive(ref LicenseType license)
        {
            return false;
        }

        /// <summary>The activation dialog: activation is not possible, so nothing changes.</summary>
        public void Show(bool modal)
        {
        }

        /// <summary>Pages left on a page-counted licence: none.</summary>
        public long AddPages(int pageCount)
        {
            return 0;
        }

        public string GetLicenseString(ref LicenseType license)
        {
            return license.ToString();
        }

        public bool ConcurrentMode
        {
            get { return false; }
        }

        public void ConcurrentShutDown()
        {
        }
    }
}

extern alias ServiceControl;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
// Mono's installers throw: the service manager's stand-in registers the service.
using ServiceProcessInstaller = ServiceControl::System.ServiceProcess.ServiceProcessInstaller;
using ServiceInstaller = ServiceControl::System.ServiceProcess.ServiceInstaller;

namespace JalnoNixService
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        // Installer overrides Dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is not null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Component Designer.
        private IContainer components;

        // NOTE: The following procedure is required by the Component Designer.
        // It can be modified using the Component Designer.
        // Do not modify it using the code editor.
        private ServiceProcessInstaller _ServiceProcessInstaller1;

        internal virtual ServiceProcessInstaller ServiceProcessInstaller1
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ServiceProcessInstaller1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ServiceProcessInstaller1 = value;
            }
        }

        private ServiceInstaller _ServiceInstaller1;

        internal virtual ServiceInstaller ServiceInstaller1
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return _ServiceInstaller1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ServiceInstaller1 = value;
            }
        }

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this._ServiceProcessInstaller1 = new ServiceProcessInstaller();
            this._ServiceInstaller1 = new ServiceInstaller();
            var tmpServiceAccount = SiModule.strServiceAccount + "";
            {
                if (tmpServiceAccount == "User")
                {
                    this._ServiceProcessInstaller1.Account = ServiceAccount.User;
                }
                else
                {
                    this._ServiceProcessInstaller1.Account = ServiceAccount.LocalSystem;
                }
            }

            this._ServiceProcessInstaller1.Password = null;
            this._ServiceProcessInstaller1.Username = null;
            var strOEMIndexName = GetOEM();
            this._ServiceInstaller1.Description = strOEMIndexName + " Automatic Service Process";
            this._ServiceInstaller1.DisplayName = strOEMIndexName + " Service";
            this._ServiceInstaller1.ServiceName = "JalnoNixService";
            var tmpServiceStartMode = SiModule.strServiceStartMode + "";
            {
                if (tmpServiceStartMode == "Automatic")
                {
                    this._ServiceInstaller1.StartType = ServiceStartMode.Automatic;
                }
                else
                {
                    this._ServiceInstaller1.StartType = ServiceStartMode.Manual;
                }
            }

            this.Installers.AddRange(new Installer[] { this._ServiceProcessInstaller1, this._ServiceInstaller1 });
        }

        // return registered OEM
        private string GetOEM()
        {
            string strOEM = "JalnoNix";
            if (My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\Registration", "OEMIndexName", null) != null)
            {
                strOEM = My.MyProject.Computer.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\JalnoNix\Registration", "OEMIndexName", null).ToString();
            }

            return strOEM;
        }

        public ProjectInstaller() : base()
        {

            // This call is required by the designer.
            InitializeComponent();

        }

    }
}

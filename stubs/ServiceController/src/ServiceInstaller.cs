// Stand-in for the installers that register a Windows service with the service manager
// (System.ServiceProcess.ServiceProcessInstaller and ServiceInstaller; Mono's throw
// NotImplementedException). Install writes the service's key under
// HKLM\SYSTEM\CurrentControlSet\Services as the service manager would: ImagePath (the installed
// program), DisplayName, Description, Start (2 automatic, 3 manual) and ObjectName (the account).
// Uninstall removes the key. ServiceController reads the key back.
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    /// <summary>
    /// With the User account and no Username, this stub records the current user's name as
    /// ObjectName, where the .NET Framework installer asks for an account instead; other accounts
    /// are written by enum name, where the service manager records LocalService and NetworkService
    /// under NT AUTHORITY.
    /// </summary>
    public class ServiceProcessInstaller : Installer
    {
        public ServiceAccount Account { get; set; } = ServiceAccount.User;

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class ServiceInstaller : Installer
    {
        public string Description { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public string ServiceName { get; set; } = string.Empty;

        public ServiceStartMode StartType { get; set; } = ServiceStartMode.Manual;

        private string KeyPath
        {
            get { return @"SYSTEM\CurrentControlSet\Services\" + ServiceName; }
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            string program = Context?.Parameters["assemblypath"];
            if (string.IsNullOrEmpty(program))
                throw new InvalidOperationException("The path of the service program is not known.");

            string account = "LocalSystem";
            var processInstaller = Parent != null ? FindProcessInstaller() : null;
            if (processInstaller != null && processInstaller.Account == ServiceAccount.User)
                account = processInstaller.Username ?? Environment.UserName;
            else if (processInstaller != null)
                account = processInstaller.Account.ToString();

            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue("ImagePath", "\"" + program + "\"");
                key.SetValue("DisplayName", DisplayName);
                key.SetValue("Description", Description);
                key.SetValue("Start", StartType == ServiceStartMode.Automatic ? 2 : StartType == ServiceStartMode.Manual ? 3 : 4, RegistryValueKind.DWord);
                key.SetValue("ObjectName", account);
            }
        }

        private ServiceProcessInstaller FindProcessInstaller()
        {
            foreach (Installer installer in Parent.Installers)
                if (installer is ServiceProcessInstaller spi) return spi;
            return null;
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
        }
    }
}

/*
 * Installs the service under LocalSystem with automatic start, as set in InitializeComponent.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace SimpleSendService
{
    [RunInstaller(true)]
    public partial class SimpleSendServiceInstaller : System.Configuration.Install.Installer
    {
        public SimpleSendServiceInstaller()
        {
            InitializeComponent();
        }
    }
}

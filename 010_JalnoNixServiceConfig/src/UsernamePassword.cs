using System.Windows.Forms;

namespace JalnoNixServiceConfig {
    /// <summary>
    /// The service account's user name and password. Only My.Forms names it; nothing opens it.
    /// </summary>
    public class UsernamePassword : Form {
    }
}

// Stands in for the product's job-settings wizard (Simple.Settings.Wizard), not in the repo: a WPF
// window that edits a job file and saves it. WPF doesn't run on Mono and the wizard isn't rebuilt here: the
// window keeps only the members FileClient sets and reads.
using System.Windows;

namespace Simple.Settings.Wizard
{
    public class SettingsWizard : Window
    {
        public SettingsWizard(string fileName, string userName, string password)
        {
            FileName = fileName ?? string.Empty;
            Title = string.IsNullOrEmpty(FileName) ? "New job" : FileName;
        }

        public string FileName { get; }
        public bool ServerMode { get; set; }
        public bool ProLicensed { get; set; }
        public bool EmailLicensed { get; set; }
        public bool SharePointLicensed { get; set; }
        public bool IsisLicensed { get; set; }
        public string InitialFolder { get; set; }

        /// <summary>The job file the user saved, or an empty string when nothing was saved.</summary>
        public string SavedConfigFile { get; private set; } = string.Empty;
    }
}

using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SimpleCoverSheet
{
    /// <summary>
    /// Client application can run ConfigureDataSource for different modes.
    /// </summary>
    public enum ESCSWizardMode
    {
        /// <summary>
        /// Invoked from designer to edit an already existing data source
        /// </summary>
        scsEditExisting,
        /// <summary>
        /// Invoked from designer to collect parameters for newly added data source
        /// </summary>
        scsAddingNew,
        /// <summary>
        /// Template editing mode
        /// </summary>
        scsTemplateEditing,
    }
}

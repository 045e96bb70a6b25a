using System.Collections.Generic;
using System.Security;

namespace Simple.Settings.Import
{
    /// <summary>
    /// A back-end plug-in of the settings import: it logs in to its server and gives the document
    /// types, the fields of the selected type and the settings to import with.
    /// </summary>
    public interface ISettingsLink
    {
        Dictionary<string, string> ServerSettings { get; set; }
        List<DocField> FieldList { get; set; }
        List<DocType> DocTypes { get; set; }
        int SelectedType { get; set; }
        string ServerID { get; set; }
        string DatabaseID { get; set; }
        string UserID { get; set; }
        SecureString Password { get; set; }

        /// <summary>Fills <see cref="DocTypes"/>; false when no session could be had.</summary>
        bool GetDocTypeList();

        /// <summary>Fills <see cref="FieldList"/> and <see cref="ServerSettings"/> for <see cref="SelectedType"/>.</summary>
        bool GetFieldList();
    }
}

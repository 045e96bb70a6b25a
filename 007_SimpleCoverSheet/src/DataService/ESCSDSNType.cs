using System.ComponentModel.Design;
using System.Windows.Forms;
using SimpleCoversheet.Controls;
using SimpleCoversheet.Controls.TypeConverters;
using System.ComponentModel;
using SimpleCoversheet.Controls.Localization;

namespace DataService
{
    /// <summary>
    /// Possible data connection types.
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumTypeConverter))]
    public enum ESCSDSNType
    {
        /// <summary>
        /// Not set.
        /// </summary>
        [Description("ESCSDSNType_NotSet")]
        scsNotSet = 0,
        /// <summary>
        /// System DSN
        /// </summary>
        [Description("ESCSDSNType_SystemDSN")]
        scsSystemDSN = 1,
        /// <summary>
        /// File DSN
        /// </summary>
        [Description("ESCSDSNType_FileDSN")]
        scsFileDSN = 2,
        /// <summary>
        /// Access File DSN
        /// </summary>
        [Description("ESCSDSNType_AccessFileDSN")]
        scsAccessFileDSN = 3,
        /// <summary>
        /// Custom
        /// </summary>
        [Description("ESCSDSNType_Custom")]
        scsCustom = 4,
    };

}

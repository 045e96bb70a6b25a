// The product's text lookup (missing from the repository): strings of a resource set of this
// program in a chosen culture.
using System.Globalization;
using System.Resources;

namespace SimpleShared.Utils
{
    public static class Localizer
    {
        private static ResourceManager ms_Resources;
        private static CultureInfo ms_Culture = CultureInfo.CurrentUICulture;

        public static void Initialize(CultureInfo culture, string sBaseName)
        {
            ms_Culture = culture;
            ms_Resources = new ResourceManager(sBaseName, typeof(Localizer).Assembly);
        }

        /// <summary>The text of the key; the key itself when there is none.</summary>
        public static string GetString(string sKey)
        {
            string sText = ms_Resources == null ? null : ms_Resources.GetString(sKey, ms_Culture);
            return sText ?? sKey;
        }
    }
}

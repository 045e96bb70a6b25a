/*
 * String constants shared across the program: XML element names for data connections, data
 * sources, controls, colors, fonts, sizes, paper sizes, points and barcodes, plus a manual file
 * name and culture names. Being const, each value is compiled into the code that reads it, so a
 * change needs that code rebuilt.
 */
namespace SimpleCoversheet.Utils
{
	public static class Constants
	{
		public const string XmlElementCoversheetDataSourceConnectionList = "DataSourceConnections";
		public const string XmlElementCoversheetDataSourceConnection = "DataSourceConnection";
		public const string XmlElementCoversheetDataSourceList = "DataSources";
		public const string XmlElementCoversheetDataSource = "DataSource";
		public const string XmlElementCoversheetControls = "Controls";

		/// <summary>
		/// Alpha, red, green and blue channels, each under its own element.
		/// </summary>
		public const string XmlElementColorA = "A";
		public const string XmlElementColorR = "R";
		public const string XmlElementColorG = "G";
		public const string XmlElementColorB = "B";

		public const string XmlElementFontFontFamilyName = "FontFamilyName";
		public const string XmlElementFontSize = "Size";
		public const string XmlElementFontBold = "Bold";
		public const string XmlElementFontItalic = "Italic";
		public const string XmlElementFontStrikeout = "Strikeout";
		public const string XmlElementFontUnderline = "Underline";

		/// <summary>
		/// These hold the same text as the paper size Width and Height, so the strings alone don't
		/// tell the two apart.
		/// </summary>
		public const string XmlElementSizeFWidth = "Width";
		public const string XmlElementSizeFHeight = "Height";

		public const string XmlElementPaperSizePaperName = "PaperName";
		public const string XmlElementPaperSizeWidth = "Width";
		public const string XmlElementPaperSizeHeight = "Height";
		public const string XmlElementPaperSizeMeasureUnits = "MeasureUnits";

		public const string XmlElementPointFX = "X";
		public const string XmlElementPointFY = "Y";

        public const string XmlElementBarcodeProfessional = "BarcodeProfessional";

        /// <summary>
        /// Hyphenated, unlike the font element names above.
        /// </summary>
        public const string XmlElementBarcodeProfessionalFontName = "Font-Name";
        public const string XmlElementBarcodeProfessionalFontSize = "Font-Size";
        public const string XmlElementBarcodeProfessionalFontStyle = "Font-Style";

        public const string ManualFileName = "SCManual.pdf";

        /// <summary>
        /// Standard .NET culture names, in the form CultureInfo accepts.
        /// </summary>
        public const string CultureNameEnglish = "en-GB";
        public const string CultureNameRussian = "ru-RU";
        public const string CultureNameAmerican = "en-US";
    }
}

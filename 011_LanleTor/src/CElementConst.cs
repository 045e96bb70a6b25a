namespace LanleTor
{
    /// <summary>
    /// Represent a collection of File Naming elements constants.
    /// </summary>
    public abstract class CElementConst
    {
        /// <summary>
        /// Random generated number.
        /// </summary>
        public static CNameElement RANDOM = new CNameElement("%rnd%", "Random generated number.", "6587324583", string.Empty);

        /// <summary>
        /// Number of pages in file.
        /// </summary>
        public static CNameElement PAGES = new CNameElement("%pages%", "Number of pages in file.", "11", string.Empty);

        /// <summary>
        /// Default file extension.
        /// </summary>
        public static CNameElement EXT = new CNameElement("%ext%", "Default file extension.", "pdf", string.Empty);

        /// <summary>
        /// Original file name.
        /// </summary>
        public static CNameElement ORIG_NAME = new CNameElement("%original%", "Original file name.", "SomeInputFile", string.Empty);

        /// <summary>
        /// Current date.
        /// </summary>
        public static CNameElement DATE = new CNameElement("%date%", "Current date. %date% = yyyy-MM-dd", "yyyy-MM-dd", string.Empty);

        /// <summary>
        /// Current time.
        /// </summary>
        public static CNameElement TIME = new CNameElement("%time%", "Current time. %time% = HH-mm-ss", "HH-mm-ss", string.Empty);

        /// <summary>
        /// Number of the current document.
        /// </summary>
        public static CNameElement COUNT = new CNameElement("%count%", "Number of the current document", "1071", string.Empty);
    }
}

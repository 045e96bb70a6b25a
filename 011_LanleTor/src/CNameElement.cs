namespace LanleTor
{
    /// <summary>
    /// Represents file name syntax element.
    /// </summary>
    public class CNameElement
    {
        /// <summary>
        /// Name of the new syntax element.
        /// </summary>
        public string Name = string.Empty;

        /// <summary>
        /// Element information (is used for generation of the reference).
        /// </summary>
        public string Description = string.Empty;

        /// <summary>
        /// Sample value (must exist according the current pattern schema).
        /// </summary>
        public string Sample = string.Empty;

        /// <summary>
        /// Value to replace matched element.
        /// </summary>
        public string Value = string.Empty;

        /// <summary>
        /// Constructs object.
        /// </summary>
        public CNameElement()
        {
        }

        /// <summary>
        /// Constructs object.
        /// </summary>
        /// <param name="sName">Name of the new syntax element.</param>
        /// <param name="sDescription">Element information (is used for generation of the reference).</param>
        /// <param name="sSample">Sample value (must exist according the current pattern schema).</param>
        /// <param name="sValue">Value to replace matched element.</param>
        public CNameElement(string sName, string sDescription, string sSample, string sValue)
        {
            // Arguments are stored as given. Null is accepted here but makes Parse or ParseSample
            // throw once this element is applied.
            Name = sName;
            Description = sDescription;
            Sample = sSample;
            Value = sValue;
        }

        /// <summary>
        /// Convert file name element to a string (Name + " - " + Description).
        /// </summary>
        /// <returns>Returns a string that represents the current object.</returns>
        public override string ToString()
        {
            // GetHelp prints one such line per element, e.g. "%pages% - Number of pages in file."
            return Name + " - " + Description;
        }
    }
}

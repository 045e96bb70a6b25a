namespace LanleTor
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text.RegularExpressions;

    /// <summary>
    /// New file name parser.
    /// </summary>
    public class CFileNaming
    {
        /// <summary>
        /// Substitute pattern and value.
        /// </summary>
        private List<CNameElement> m_Elements;

        private static System.Random ms_Random = new System.Random();

        /// <summary>
        /// File naming constructor.
        /// </summary>
        public CFileNaming()
        {
            m_Elements = new List<LanleTor.CNameElement>();
        }

        /// <summary>
        /// Returns how many elements are defined in the naming syntax.
        /// </summary>
        public int ElementsCount
        {
            get
            {
                return m_Elements.Count;
            }
        }

        /// <summary>
        /// Returns element by its ID.
        /// </summary>
        /// <param name="iIndex">Specifies elements index.</param>
        public CNameElement GetElement(int iIndex)
        {
            // An index outside 0..ElementsCount-1 throws ArgumentOutOfRangeException.
            Trace.Assert(!(m_Elements == null));

            return m_Elements[iIndex];
        }

        /// <summary>
        /// Adds new substitution pattern and value to the parsing schema.
        /// </summary>
        /// <param name="sName">Specifies substitution pattern.</param>
        /// <param name="sDescription">Specifies a brief substitution description.</param>
        /// <param name="sSample">Specifies expected prased value.</param>
        public void AddElement(string sName, string sDescription, string sSample)
        {
            // Value stays empty here, so until it is set, Parse deletes every match of this
            // element's pattern.
            CNameElement Element = new CNameElement();

            Element.Name = sName;
            Element.Description = sDescription;
            Element.Sample = sSample;

            AddElement(Element);
        }

        /// <summary>
        /// Adds new file name element.
        /// </summary>
        /// <param name="Element">Specifies new file name element.</param>
        public void AddElement(CNameElement Element)
        {
            Trace.Assert(!(m_Elements == null));
            Trace.Assert(!(Element == null), "Element object was not initialized.");

            m_Elements.Add(Element);
        }

        /// <summary>
        /// Removes file name element by its specified index.
        /// </summary>
        /// <param name="iIndex">Specifies index to be removed.</param>
        public void RemoveAt(int iIndex)
        {
            m_Elements.RemoveAt(iIndex);
        }

        /// <summary>
        /// Removes all file name elements.
        /// </summary>
        public void RemoveAll()
        {
            m_Elements.Clear();
        }

        /// <summary>
        /// Returns naming syntax help text.
        /// </summary>
        /// <returns>Naming syntax help text.</returns>
        public string GetHelp()
        {
            string sHelp;
            int i;

            sHelp = "Syntax reference:\n";

            // Each element adds "\n" plus its ToString, so a blank line follows the header. With
            // only RANDOM added the result is "Syntax reference:\n\n%rnd% - Random generated
            // number."
            for (i = 0; i < m_Elements.Count; i++)
            {
                sHelp += "\n" + m_Elements[i].ToString();
            }

            return (sHelp);
        }

        /// <summary>
        /// Clear all elements in naming syntax.
        /// </summary>
        public void Clear()
        {
            m_Elements.Clear();
        }

        /// <summary>
        /// Returns new file name by substituting syntax ellements with given value.
        /// </summary>
        /// <param name="sTemplateFileName">Specifies original file name contains new syntax.</param>
        public string Parse(string sTemplateFileName)
        {
            string sTargetFileName = sTemplateFileName;

            // Elements apply in insertion order, and each sees the output of the earlier ones.
            // Name is a regular expression and Value a replacement string, so metacharacters in
            // Name and "$" in Value are interpreted. A null Name or Value throws
            // ArgumentNullException.
            for (int i = 0; i < m_Elements.Count; i++)
            {
                CNameElement newElement = m_Elements[i];
                // Date, time and random number get their value now (the date and time format is the
                // sample); the file's own elements (original name, extension, ...) are set by the caller.
                if (newElement == CElementConst.DATE || newElement == CElementConst.TIME)
                    newElement.Value = System.DateTime.Now.ToString(newElement.Sample);
                else if (newElement == CElementConst.RANDOM)
                    newElement.Value = ms_Random.Next().ToString();
                sTargetFileName = Regex.Replace(sTargetFileName, newElement.Name, newElement.Value);
            }

            return (sTargetFileName);
        }

        /// <summary>
        /// Returns sample file name based on default sample values. 
        /// </summary>
        /// <param name="sTemplateFileName">Specifies original file name contains new syntax.</param>
        public string ParseSample(string sTemplateFileName)
        {
            string sTargetFileName = sTemplateFileName;

            // Same substitution using Sample values: "%original%.%ext%" with ORIG_NAME and EXT
            // added gives "SomeInputFile.pdf".
            for (int i = 0; i < m_Elements.Count; i++)
            {
                CNameElement newElement = m_Elements[i];
                sTargetFileName = Regex.Replace(sTargetFileName, newElement.Name, newElement.Sample);
            }

            return (sTargetFileName);
        }
    }
}

/*
 * Pairs a file path with a template name, and computes the file-name part of the path once at
 * construction; nothing changes afterwards.
 */
using System.IO;

namespace SimpleCoversheet.Controls
{
    public class CFileData
    {
        public string FileName
        {
            get
            {
                return m_sFileName;
            }
        }

        public string FileNameShort
        {
            get
            {
                return m_sFileNameShort;
            }
        }

        public string Name
        {
            get
            {
                return m_sTemplateName;
            }
        }

        private string m_sFileName;
        private string m_sFileNameShort;
        private string m_sTemplateName;

        public CFileData(string fileName, string templateName)
        {
            m_sFileName = fileName;
            m_sTemplateName = templateName;
            // If Path.GetFileName throws, the exception is swallowed and FileNameShort stays null.
            try
            {
                m_sFileNameShort = Path.GetFileName(m_sFileName);
            }
            catch
            {
            }
        }
    }
}

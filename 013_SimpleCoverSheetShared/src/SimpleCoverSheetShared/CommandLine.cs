/*
 * Lazily built singleton that tokenizes Environment.CommandLine once in its private constructor.
 * After tokenizing, it drops the executable token and extracts several settings from the remaining
 * tokens: a configuration file name, a /groupby value, the /filter and /param lists, numbered user
 * fields and an /output path. The flag properties test for exact, case-sensitive tokens in the
 * kept list. The extraction loops use Contains, not StartsWith, so a match can occur anywhere in a
 * token.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SimpleCoverSheetShared
{
    public sealed class CommandLine
    {
        /// <summary>
        /// Volatile so the double-checked lock in Instance never publishes a partly constructed
        /// object.
        /// </summary>
        private static volatile CommandLine instance;
        private static Object syncRoot = new Object();

        private List<string> m_lstArgs = new List<string>();
        private List<string> m_filters = new List<string>();
        private List<string> m_params = new List<string>();
        private List<string> m_userfields = new List<string>();

        private const string PRINT = "/print";
        private const string HIDE = "/hide";
        private const string GROUPBY = "/groupby";
        private const string PDF = "/pdf";

        private string m_filename;
        private string m_groupby;
        private string m_pdfout;

        /// <summary>
        /// Tokenizer: a space or the ESC character (0x1b) ends a token. Text between double quotes
        /// is added with its spaces, but the quote marks themselves are dropped. Quoted and
        /// unquoted text in one token join, so a"b c"d becomes "ab cd". An opening quote with no
        /// closing quote indexes past the end and throws IndexOutOfRangeException.
        /// </summary>
        private CommandLine()
        {
            string sArgs = System.Environment.CommandLine;
            m_groupby = "";

            int i;
            string sArg = string.Empty;
            for (i = 0; i < sArgs.Length; i++)
            {
                Char c = sArgs[i];
                if (c == '"')
                {
                    c = sArgs[++i];
                    while (c != '"')
                    {
                        sArg += c;
                        c = sArgs[++i];
                    }
                }
                else if (c == ' ' || c == 0x1b)
                {
                    if (sArg != string.Empty) m_lstArgs.Add(sArg);
                    sArg = string.Empty;
                }
                else
                {
                    sArg += c;
                }

            }
            if (sArg != string.Empty) m_lstArgs.Add(sArg);

            if (m_lstArgs.Count > 0)
            {
                // The first token is the executable path, so it is removed before options are
                // read.
                m_lstArgs.RemoveAt(0);
            }

            // Every token not starting with "/" is assigned in turn, so the last such token
            // becomes ConfigName.
            for (i = 0; i < m_lstArgs.Count; i++)
            {
                if (m_lstArgs[i].StartsWith("/") != true)
                {
                    m_filename = m_lstArgs[i];
                }
            }

            for (i = 0; i < m_lstArgs.Count; i++)
            {
                if (m_lstArgs[i].Contains(GROUPBY))
                {
                    // Skips nine characters, which is "/groupby" plus one separator; for example,
                    // "/groupby:Dept" gives "Dept". If several tokens match, the last one wins.
                    m_groupby = m_lstArgs[i].Substring(9, m_lstArgs[i].Length - 9);
                }
            }

            for (i = 0; i < m_lstArgs.Count; i++)
            {
                if (m_lstArgs[i].Contains("/filter"))
                {
                    // Skips eight characters, which is "/filter" plus a separator; for example,
                    // "/filter:a=b" adds "a=b".
                    m_filters.Add(m_lstArgs[i].Substring(8, m_lstArgs[i].Length - 8));
                }
            }

            for (i = 0; i < m_lstArgs.Count; i++)
            {
                if (m_lstArgs[i].Contains("/param"))
                {
                    // Skips seven characters, which is "/param" plus a separator; for example,
                    // "/param:x" adds "x".
                    m_params.Add(m_lstArgs[i].Substring(7, m_lstArgs[i].Length - 7));
                }
            }

            for (i = 0; i < m_lstArgs.Count; i++)
            {
                if (m_lstArgs[i].Contains("/"))
                {
                    // Matches a single digit followed by a colon; for example, "/3:Smith" adds
                    // "Smith". A token that is just "/" throws in IsNumber, and a token such as
                    // "/5" throws in Substring.
                    if (char.IsNumber(m_lstArgs[i], 1) && m_lstArgs[i].Substring(2, 1) == ":")
                    {
                        m_userfields.Add(m_lstArgs[i].Substring(3));
                    }
                }
            }

            for (i = 0; i < m_lstArgs.Count; i++)
            {
                if (m_lstArgs[i].Contains("/output"))
                {
                    // For example, "/output@C:\out\a.pdf" splits into two parts. Because the
                    // second part has an extension, it becomes PdfOutput with any quotes removed.
                    // A token with more than one "@" is ignored.
                    List<string> lstFileType = new List<string>(m_lstArgs[i].Split('@'));
                    if (lstFileType.Count == 2)
                    {
                        if (System.IO.Path.HasExtension(lstFileType[1]))
                        {
                            lstFileType.RemoveAt(0);
                            m_pdfout = lstFileType[0].Replace("\"", "");
                        }
                    }
                }
            }
        }

        public static CommandLine Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new CommandLine();
                        }
                    }
                }
                return instance;
            }
        }

        public bool PrintCoversheet
        {
            // Exact token match only; for example, "/PRINT" or "/print:x" does not count.
            get { return m_lstArgs.Contains(PRINT); }
        }

        /// <summary>
        /// Returns the live list, so callers' changes affect every later reader of the singleton.
        /// </summary>
        public List<string> GetUserFields
        {
            get { return m_userfields; }
        }

        public bool PrintPDF
        {
            get { return m_lstArgs.Contains(PDF); }
        }

        public string PdfOutput
        {
            get { return m_pdfout; }
        }

        public bool HideGUI
        {
            get { return m_lstArgs.Contains(HIDE); }
        }

        public List<string> Filters
        {
            get { return m_filters; }
        }

        public List<string> Params
        {
            get { return m_params; }
        }

        public string ConfigName
        {
            get { return m_filename; }
        }

        public string GroupBy
        {
            get { return m_groupby; }
        }

        /// <summary>
        /// Returns the constant 1 and does not touch any parsed state.
        /// </summary>
        public int Create()
        {
            return 1;
        }
    
        private int GetFileSet()
        {
            return 1;
        }
    }
}

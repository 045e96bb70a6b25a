// A field's dictionary (the product's DictMatcher, written from what 006's FileClient calls): the
// values its OCR or barcode text is matched against, and the value that matches it best.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using Simple.FileFunctions;

namespace Simple.Settings
{
    /// <summary>A field's dictionary: the values its OCR text is matched against.</summary>
    public class DictMatcher
    {
        public string[] OCRDict { get; set; }
        public bool DictLoaded { get { return OCRDict != null; } }

        /// <summary>
        /// Loads the dictionary file, one value a line, blank lines left out; a relative name is
        /// found beside the job file. A name without an extension that is no file names a column of
        /// the job's lookup table (the match source and table, or else the data source and table):
        /// its values are read through ODBC.
        /// </summary>
        public void LoadDict(string dictFile, string dataSource, string matchSource, string dataTable, string matchTable, string userName, string password, string configFile)
        {
            OCRDict = new string[0];
            if (string.IsNullOrWhiteSpace(dictFile)) { return; }
            var path = dictFile;
            if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(configFile)) { path = Path.Combine(Path.GetDirectoryName(configFile), path); }
            if (File.Exists(path))
            {
                OCRDict = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
                return;
            }
            // A lookup library or web address as match source is no table to read.
            var lookup = !string.IsNullOrWhiteSpace(matchSource) && !matchSource.ToLower().EndsWith(".dll") && !matchSource.ToLower().StartsWith("http");
            var source = lookup ? matchSource : dataSource;
            var table = lookup ? matchTable : dataTable;
            if (Path.HasExtension(dictFile) || string.IsNullOrWhiteSpace(source) || string.IsNullOrWhiteSpace(table))
            {
                Diag.Warn("Dictionary file not found: " + path);
                return;
            }
            var values = new List<string>();
            using (var connection = new OdbcConnection(Strings.GetConnectionString(source, userName, password, configFile)))
            {
                connection.Open();
                var quote = new OdbcCommandBuilder();
                using (var command = connection.CreateCommand())
                {
                    var column = quote.QuoteIdentifier(dictFile, connection);
                    command.CommandText = "SELECT DISTINCT " + column + " FROM " + quote.QuoteIdentifier(table, connection) + " WHERE " + column + " IS NOT NULL";
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read()) { values.Add(Convert.ToString(reader.GetValue(0)).Trim()); }
                    }
                }
            }
            OCRDict = values.Where(v => v.Length > 0).ToArray();
        }

        /// <summary>
        /// The dictionary value that best matches the text, or "" when none does. A value may hold
        /// columns split by the separator; its first column is what is matched and answered. The
        /// text is compared whole and, unless it is a barcode, line by line and by runs of as many
        /// words as the value has, without the punctuation around them. Exact asks for the same characters in any case; otherwise up to
        /// maxErrors characters may differ. With a field length, only that many characters count.
        /// </summary>
        public string SearchDict(string text, string separator, int maxErrors, int fieldLength, bool exact, bool barcode)
        {
            if (string.IsNullOrWhiteSpace(text) || OCRDict == null || OCRDict.Length == 0) { return string.Empty; }
            var best = string.Empty;
            var bestDistance = int.MaxValue;
            foreach (var entry in OCRDict)
            {
                var value = string.IsNullOrEmpty(separator) ? entry : entry.Split(new[] { separator }, StringSplitOptions.None)[0].Trim();
                if (value.Length == 0) { continue; }
                foreach (var candidate in Candidates(text, value, barcode))
                {
                    var distance = Strings.LevenshteinDistance(Cut(candidate, fieldLength).ToUpperInvariant(), Cut(value, fieldLength).ToUpperInvariant());
                    if (distance < bestDistance && (distance == 0 || (!exact && distance <= maxErrors)))
                    {
                        best = value;
                        bestDistance = distance;
                    }
                }
                if (bestDistance == 0) { break; }
            }
            return best;
        }

        private static string Cut(string s, int length)
        {
            return length > 0 && s.Length > length ? s.Substring(0, length) : s;
        }

        private static IEnumerable<string> Candidates(string text, string value, bool barcode)
        {
            yield return text.Trim();
            if (barcode) { yield break; }
            var words = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
            foreach (var line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                yield return line.Trim();
                var lineWords = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(w => w.Trim(',', ';', ':', '.')).ToArray();
                for (var i = 0; i + words <= lineWords.Length; i++) { yield return string.Join(" ", lineWords, i, words); }
            }
        }
    }
}

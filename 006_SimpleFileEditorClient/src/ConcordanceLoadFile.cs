using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Simple.FileEditor.Client
{
    /// <summary>
    /// Writes the .dat and .opt load files Concordance expects when batches are
    /// imported into a case.  The .dat holds one record per document and each .opt
    /// record points at one page image by key, so the two files are written
    /// together for the same pages.
    /// </summary>
    internal sealed class ConcordanceLoadFile
    {
        private const char DatDelimiter = '\u0014'; // Alt+020, Concordance's field separator
        private const char DatQualifier = 'þ';      // Alt+0254, Concordance's text qualifier
        private const char DatNewLine = '®';        // Alt+0174, Concordance's multiline marker
        private const string ImageFolder = "Images";
        private const string TextFolder = "Text";
        private const string ColBegDoc = "BEGDOC";
        private const string ColEndDoc = "ENDDOC";
        private const string ColPages = "PAGES";
        private const string ColPrefix = "PREFIX";
        private const string ColVolume = "VOLUME";
        private const string ColTextFile = "TEXTFILE";
        private Encoding _encoding = Encoding.UTF8;
        private string _errorMessage = string.Empty;

        /// <summary>
        /// Assigning null keeps the current encoding, which starts as UTF-8. The same encoding is
        /// used for the .dat, the .opt and the merged text.
        /// </summary>
        public Encoding Encoding { get => _encoding; set { if (value != null) _encoding = value; } }

        /// <summary>
        /// The reason WriteDocument returned false, or a warning about a document that
        /// was still written.  Empty when nothing needs saying.
        /// </summary>
        public string ErrorMessage { get => _errorMessage; }

        /// <summary>
        /// Adds one document to the load files and moves its pages into the Images
        /// folder.  The pages are drawn from the files written next to
        /// <paramref name="imageRoot"/> for this batch, taken in key order, so page i
        /// always pairs with image key i however the source numbering runs.
        /// </summary>
        /// <param name="fieldNames">The .dat column names, one per field, in order.</param>
        /// <param name="fieldValues">The value for each column, in the same order.</param>
        /// <param name="volumeName">The batch name, used for the VOLUME field in the .opt.</param>
        /// <param name="startingImageKey">The first page key of the batch (the PREFIX value).</param>
        /// <param name="pageCount">The number of pages the document uses.</param>
        /// <param name="datPath">The .dat file to write.</param>
        /// <param name="imageRoot">Where the batch was written; its Images folder is <c>imageRoot\Images</c>.</param>
        public bool WriteDocument(string[] fieldNames, string[] fieldValues, string volumeName,
            int startingImageKey, int pageCount, string datPath, string imageRoot)
        {
            _errorMessage = string.Empty;
            try {
                // A null array or a page count below one returns false and leaves ErrorMessage
                // empty.
                if (fieldNames == null || fieldValues == null || pageCount < 1) return false;
                string optPath = Simple.FileFunctions.FileTypes.SetType(datPath, "opt");
                // Checked before the writers open, since opening in append mode creates the file;
                // the header row is written only when the .dat did not exist beforehand.
                bool datExists = File.Exists(datPath);
                // Trailing separators are trimmed because every path below is built by appending
                // "\Images\..." or "\Text\..." directly to this folder.
                string folder = imageRoot.TrimEnd(new char[] { '\\', '/' });
                List<PageFile> pages = FindPages(folder, startingImageKey, pageCount);
                if (pages.Count == 0) {
                    _errorMessage = "No exported pages numbered " + startingImageKey.ToString() + " or higher were found in " +
                                    folder + ", so nothing was added to " + Path.GetFileName(datPath) + ".";
                    Simple.FileFunctions.Diag.Error(_errorMessage);
                    return false;
                }
                Simple.FileFunctions.Folders.CreateAnyFolder(Path.Combine(folder, ImageFolder));
                Simple.FileFunctions.Folders.CreateAnyFolder(Path.Combine(folder, TextFolder));

                // The columns that are actually named in the .dat.  Columns with an
                // empty name are dropped from the load file, data and header alike.
                List<int> wanted = new List<int>();
                for (int col = 0; col < fieldNames.Length; col++) {
                    if (!string.IsNullOrEmpty(fieldNames[col])) wanted.Add(col);
                }
                string prefix = ColumnValue(fieldNames, fieldValues, ColPrefix);
                string volume = ColumnValue(fieldNames, fieldValues, ColVolume);
                if (string.IsNullOrEmpty(volume)) volume = volumeName;
                string begDoc = ImageKey(pages[0], prefix);
                string endDoc = ImageKey(pages[pages.Count - 1], prefix);
                // The path is relative to the batch folder and begins with a backslash, as it is
                // written in the TEXTFILE column; on disk its backslashes are the system's separator.
                string textFile = "\\Text\\" + begDoc + ".txt";
                string textPath = folder + textFile.Replace('\\', Path.DirectorySeparatorChar);
                // The keys and image references are recorded at the source location
                // before anything moves, because the move alters the folder the paths
                // came from.
                List<string> pageKeys = new List<string>(pages.Count);
                List<string> pageRefs = new List<string>(pages.Count);
                List<string> replaced = new List<string>();// Images already present under the same name
                bool wroteText = false;
                foreach (PageFile page in pages) {
                    // This relative reference is the same string that is written into the .opt, so
                    // the image's location on disk and the load file always agree.
                    string imageRef = "\\Images\\" + page.Name + page.Extension;
                    string destination = folder + imageRef.Replace('\\', Path.DirectorySeparatorChar);
                    string textSource = Simple.FileFunctions.FileTypes.SetType(page.SourcePath, "txt");
                    pageKeys.Add(ImageKey(page, prefix));
                    pageRefs.Add(imageRef);
                    // When the pages were found in the Images subfolder they already sit at their
                    // destination, so nothing is moved and nothing counts as replaced.
                    if (!string.Equals(page.SourcePath, destination, StringComparison.OrdinalIgnoreCase)) {
                        // Recorded before the move, because the move overwrites the existing image
                        // and its presence could no longer be seen afterwards.
                        if (File.Exists(destination)) replaced.Add(page.Name + page.Extension);
                        Simple.FileFunctions.Files.Move(page.SourcePath, destination, true, false, false);
                    }
                    if (File.Exists(textSource)) {
                        // A page's own text file is joined onto the document text and
                        // deleted; only the combined file sits in the Text folder.
                        Simple.FileFunctions.TextFiles.AppendTextFiles(textSource, textPath, Encoding, true);
                        // The page text is deleted only after it has been appended, so a failed
                        // append leaves the page text in place.
                        Simple.FileFunctions.Files.Delete(textSource, false, false, 2000);
                        wroteText = true;
                    }
                }
                // The combined text may already exist from an earlier call for the same BEGDOC,
                // even if no page text was found this time.
                if (!wroteText) wroteText = File.Exists(textPath);

                // Both files are opened for appending, so each call adds one .dat row and one .opt
                // row per page after whatever earlier batches wrote.
                using (StreamWriter datWriter = new StreamWriter(datPath, true, Encoding)) {
                    using (StreamWriter optWriter = new StreamWriter(optPath, true, Encoding)) {
                        if (!datExists) {
                            List<string> headers = new List<string>(wanted.Count);
                            foreach (int col in wanted) headers.Add(fieldNames[col]);
                            datWriter.WriteLine(DatLine(headers));
                        }
                        List<string> cells = new List<string>(wanted.Count);
                        foreach (int col in wanted) {
                            // A column named in fieldNames with no matching value gets an empty
                            // cell rather than failing.
                            string value = col < fieldValues.Length ? fieldValues[col] : string.Empty;
                            // The values the batch has not decided yet are written
                            // here, where their final meaning is known.
                            if (IsColumn(fieldNames[col], ColBegDoc)) value = begDoc;
                            else if (IsColumn(fieldNames[col], ColEndDoc)) value = endDoc;
                            else if (IsColumn(fieldNames[col], ColPages)) value = pages.Count.ToString();
                            else if (IsColumn(fieldNames[col], ColTextFile)) value = wroteText ? textFile : string.Empty;
                            cells.Add(value);
                        }
                        datWriter.WriteLine(DatLine(cells));
                        for (int page = 0; page < pages.Count; page++) {
                            bool first = page == 0;
                            // Each .opt record holds the key, volume, image path, document-break
                            // flag, two empty fields and the page count. Only the first page
                            // carries "Y" and the count, for example
                            // "DOC0001,VOL1,\Images\DOC0001.tif,Y,,,3", and later pages leave both
                            // empty.
                            string optLine = OptValue(pageKeys[page]) + "," + OptValue(volume) + "," +
                                             OptValue(pageRefs[page]) + "," + (first ? "Y" : string.Empty) + ",,," + (first ? pages.Count.ToString() : string.Empty);
                            optWriter.WriteLine(optLine);
                        }
                    }
                }

                // Neither has stopped the document being written, but a load file
                // that disagrees with the Images folder is worth reporting.
                List<string> notes = new List<string>();
                if (replaced.Count > 0) {
                    notes.Add("Replaced " + replaced.Count.ToString() + " page(s) already in the " + ImageFolder + " folder under the same name (" +
                              string.Join(", ", replaced.ToArray()) + "), so two batches have produced the same image keys.  Turn on saving the autonumber " +
                              "after each batch so the numbering carries on from where the last batch left off instead of starting again.");
                }
                // FindPages stops at pageCount, so the only possible mismatch is finding fewer
                // pages than expected.
                if (pages.Count < pageCount) {
                    notes.Add(Path.GetFileName(datPath) + " describes " + pages.Count.ToString() + " page(s) for " + begDoc + " but the batch expected " +
                              pageCount.ToString() + ".  The load file matches the files present in " + folder + ".");
                }
                if (notes.Count > 0) {
                    _errorMessage = string.Join("  ", notes.ToArray());
                    Simple.FileFunctions.Diag.Warn(_errorMessage);
                }
                return true;
            } catch (Exception ex) {
                // Pages moved and text merged before the exception stay where they are; nothing
                // here undoes them.
                _errorMessage = ex.Message;
                Simple.FileFunctions.Diag.Error(_errorMessage, ex);
            }
            return false;
        }

        /// <summary>
        /// Gathers up to <paramref name="pageCount" /> images of one document, in key
        /// order, numbered <paramref name="firstKey" /> or higher. The pages are looked
        /// for in the root folder first and in its Images subfolder when the root holds
        /// none, and only one file is used per page number.
        /// </summary>
        private static List<PageFile> FindPages(string imageRoot, int firstKey, int pageCount)
        {
            // The root folder is searched first, and the Images subfolder only when the root
            // yields no pages at all.
            List<PageFile> found = ReadFolder(imageRoot, firstKey);
            if (found.Count == 0)
                found = ReadFolder(Path.Combine(imageRoot, ImageFolder), firstKey);
            found.Sort(new Comparison<PageFile>(
                delegate(PageFile a, PageFile b) {
                    // Files with the same number are ordered by extension, ordinal and
                    // case-insensitive, so the same file wins each time a number has duplicates.
                    return a.Number == b.Number ? string.Compare(a.Extension, b.Extension, StringComparison.OrdinalIgnoreCase) :
                           a.Number < b.Number ? -1 : 1;
                }));
            List<PageFile> pages = new List<PageFile>(pageCount);
            // Parsed page numbers are never negative, so -1 can never equal the first page's
            // number.
            long last = -1;
            foreach (PageFile page in found) {
                if (page.Number == last) continue;// Only one file per page number is used
                pages.Add(page);
                last = page.Number;
                // Any pages beyond pageCount are left where they are for a later document.
                if (pages.Count == pageCount) break;
            }
            return pages;
        }

        private static List<PageFile> ReadFolder(string folder, int firstKey)
        {
            List<PageFile> found = new List<PageFile>();
            if (!Directory.Exists(folder)) return found;
            foreach (string path in Directory.GetFiles(folder)) {
                string extension = Path.GetExtension(path);
                if (string.Equals(extension, ".txt", StringComparison.OrdinalIgnoreCase)) continue;// A document text file is not a page
                string name = Path.GetFileNameWithoutExtension(path);
                int digits = 0;
                while (digits < name.Length && char.IsDigit(name[name.Length - 1 - digits])) digits++;
                if (digits == 0) continue;
                string number = name.Substring(name.Length - digits);
                long value;
                // A digit run too long for a long fails to parse, so that file is skipped like one
                // numbered below firstKey.
                if (!long.TryParse(number, out value) || value < firstKey) continue;// Not a page of this batch
                PageFile page = new PageFile();
                page.SourcePath = path;
                page.Name = name;
                page.Extension = extension;
                page.Prefix = name.Substring(0, name.Length - digits);
                page.Digits = number;
                page.Number = value;
                found.Add(page);
            }
            return found;
        }

        /// <summary>
        /// The image key of one page: the .dat PREFIX when it was filled in, and the
        /// page's own letter prefix otherwise, followed by its number unchanged either
        /// way.
        /// </summary>
        private static string ImageKey(PageFile page, string keyPrefix)
        {
            // The original digit string is kept, so leading zeros survive. With PREFIX "DOC", page
            // "ABC000123" becomes "DOC000123".
            return string.IsNullOrEmpty(keyPrefix) ? page.Prefix + page.Digits : keyPrefix + page.Digits;
        }

        private static bool IsColumn(string fieldName, string column) { return string.Equals(fieldName, column, StringComparison.OrdinalIgnoreCase); }

        private static string ColumnValue(string[] fieldNames, string[] fieldValues, string column)
        {
            // The first matching column wins, and the loop stops at the shorter of the two arrays.
            for (int i = 0; i < fieldNames.Length && i < fieldValues.Length; i++) {
                if (IsColumn(fieldNames[i], column)) return fieldValues[i] ?? string.Empty;
            }
            return string.Empty;
        }

        /// <summary>Joins values into one .dat line, quoting each and converting the line breaks they contain.</summary>
        private static string DatLine(IList<string> values)
        {
            StringBuilder line = new StringBuilder();
            for (int i = 0; i < values.Count; i++) {
                if (i > 0) line.Append(DatDelimiter);
                line.Append(DatQualifier);
                line.Append(DatValue(values[i]));
                line.Append(DatQualifier);
            }
            return line.ToString();
        }

        /// <summary>
        /// Makes a value safe to sit inside the qualifier characters: the delimiter
        /// and qualifier are removed, and every line break becomes the character
        /// Concordance reads back as one.
        /// </summary>
        private static string DatValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            StringBuilder safe = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++) {
                char character = value[i];
                // Removing these characters rather than escaping them keeps each value inside its
                // qualifiers and on one field.
                if (character == DatQualifier || character == DatDelimiter) continue;
                if (character == '\r' || character == '\n') {
                    // A CR LF pair becomes a single marker, and a lone CR or LF becomes one marker
                    // too. For example, "a\r\nb\nc" becomes "a®b®c".
                    if (character == '\r' && i + 1 < value.Length && value[i + 1] == '\n') i++;
                    safe.Append(DatNewLine);
                    continue;
                }
                safe.Append(character);
            }
            return safe.ToString();
        }

        /// <summary>
        /// Makes a value safe in a comma-separated .opt line.  The key, volume and
        /// image reference are unquoted in an .opt, so a comma or a line break in any
        /// of them starts the record in the wrong column.
        /// </summary>
        private static string OptValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            StringBuilder safe = new StringBuilder(value.Length);
            string text = value;
            for (int i = 0; i < text.Length; i++) {
                char character = text[i];
                // Commas and line breaks are dropped, not replaced, so a key containing "A,1"
                // becomes "A1".
                if (character == ',' || character == '\r' || character == '\n') continue;
                safe.Append(character);
            }
            return safe.ToString();
        }

        /// <summary>One page image on disk, split into its letter prefix, digits and page number.</summary>
        private sealed class PageFile
        {
            public string SourcePath;
            public string Name;
            public string Extension;
            public string Prefix;
            public string Digits;
            public long Number;
        }
    }
}

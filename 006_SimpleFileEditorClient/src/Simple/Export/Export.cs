// Stands in for the product's export library (Simple.Export), not in the repo: XSLT export jobs
// and reports. An index file (one delimited line per document) becomes an XML document that the
// job's stylesheet turns into the output:
//   <EXPORT><DOCUMENT number="1"><FIELD name="Invoice" type="Text">123</FIELD>...<FILE>path</FILE></DOCUMENT></EXPORT>
// A field typed File names the document's image, found in the image folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Simple.FileFunctions;

namespace Simple.Export
{
    /// <summary>An export job file: the settings in capitals, as in the job files.</summary>
    [XmlRoot("EXPORT_JOB")]
    public class ExportSettings
    {
        [XmlElement("INDEX_FILE")] public string IndexFile { get; set; } = string.Empty;
        [XmlElement("IMAGE_FOLDER")] public string ImageFolder { get; set; } = string.Empty;
        [XmlElement("OUTPUT_FILE")] public string OutputFile { get; set; } = string.Empty;
        /// <summary>
        /// Separates both the index values and the FIELD_NAMES and FIELD_TYPES lists.
        /// </summary>
        [XmlElement("DELIMITER")] public string Delimiter { get; set; } = ",";
        [XmlElement("XSLT_FILE")] public string XsltFile { get; set; } = string.Empty;
        [XmlElement("FIELD_NAMES")] public string FieldNames { get; set; } = string.Empty;
        [XmlElement("FIELD_TYPES")] public string FieldTypes { get; set; } = string.Empty;
        /// <summary>
        /// A code page number for reading the index file; 0 reads it as UTF-8.
        /// </summary>
        [XmlElement("ENCODING")] public int Encoding { get; set; }
        /// <summary>
        /// Takes precedence: when the output exists and this is set, the duplicate settings below
        /// are not consulted.
        /// </summary>
        [XmlElement("APPEND_AUTOMATICALLY")] public bool mAppendAutomatically;
        [XmlElement("DUPLICATES_OVERWRITE")] public bool mDuplicatesOverwrite;
        /// <summary>
        /// Counts only while DUPLICATES_OVERWRITE is false; then an existing report.xml leads to
        /// report_2.xml.
        /// </summary>
        [XmlElement("DUPLICATES_SAVE_BOTH")] public bool mDuplicatesSaveBoth;
        [XmlElement("REMOVE_PROCESSED_INDEX_FILES")] public bool mRemoveProcessedIndexFiles;
        /// <summary>
        /// When false, each File field's image is moved into the output's folder while the index is
        /// read.
        /// </summary>
        [XmlElement("SOURCE_FILES_LEAVE")] public bool mSourceFilesLeave;
        [XmlElement("SILENT_MODE")] public bool mSilentMode;
    }

    /// <summary>
    /// In use, set JobFile (which reads Settings), optionally call SetVariable, then call RunJob.
    /// </summary>
    public class SimpleExport
    {
        /// <summary>
        /// Names compare without case; each entry becomes a stylesheet parameter, and
        /// UniqueCheckFields also turns on the skipping of repeated rows.
        /// </summary>
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string _jobFile;

        public ExportSettings Settings { get; private set; } = new ExportSettings();
        public bool IsJobFileParsed { get; private set; }

        /// <summary>Setting the job file reads its settings; IsJobFileParsed tells whether that worked.</summary>
        public string JobFile
        {
            get { return _jobFile; }
            set
            {
                _jobFile = value;
                // Cleared first so a failed read reports false, while Settings keep whatever they
                // held before.
                IsJobFileParsed = false;
                try
                {
                    using (var reader = XmlReader.Create(value))
                    {
                        Settings = (ExportSettings)new XmlSerializer(typeof(ExportSettings)).Deserialize(reader);
                    }
                    IsJobFileParsed = true;
                }
                catch (Exception ex) { Diag.Error("Could not read export job " + value + ": " + ex.Message); }
            }
        }

        public void SetVariable(string name, string value) { _variables[name] = value; }

        /// <summary>
        /// Transforms the index file into the output file. An output that exists already is
        /// appended to, overwritten or saved beside under a numbered name as the settings say;
        /// otherwise the job fails. Images are moved beside the output unless the settings leave them.
        /// </summary>
        public void RunJob()
        {
            var s = Settings;
            // Each path goes through ReplaceDefaultSpecialFolders with the job file's path before
            // it is checked or used.
            var xslt = s.XsltFile.ReplaceDefaultSpecialFolders(_jobFile);
            var indexFile = s.IndexFile.ReplaceDefaultSpecialFolders(_jobFile);
            var output = s.OutputFile.ReplaceDefaultSpecialFolders(_jobFile);
            var imageFolder = s.ImageFolder.ReplaceDefaultSpecialFolders(_jobFile);
            if (!File.Exists(indexFile)) { throw new FileNotFoundException("Index file not found: " + indexFile); }
            if (!File.Exists(xslt)) { throw new FileNotFoundException("Stylesheet not found: " + xslt); }
            if (string.IsNullOrEmpty(output)) { throw new ArgumentException("The export job names no output file."); }

            string uniqueFields;
            _variables.TryGetValue("UniqueCheckFields", out uniqueFields);
            Folders.CreateAnyFolder(Path.GetDirectoryName(Path.GetFullPath(output)));
            // Images are moved during Build, before the output-exists check below, so a job that
            // then fails has already moved them.
            var moveTo = s.mSourceFilesLeave ? null : Path.GetDirectoryName(Path.GetFullPath(output));
            var data = IndexData.Build(indexFile, s.Delimiter, s.FieldNames, s.FieldTypes, imageFolder, s.Encoding, uniqueFields, moveTo);

            var append = false;
            if (File.Exists(output))
            {
                // With append unset, SaveBoth without Overwrite picks a numbered name, Overwrite
                // lets FileMode.Create replace the file, and neither of them throws.
                if (s.mAppendAutomatically) { append = true; }
                else if (s.mDuplicatesSaveBoth && !s.mDuplicatesOverwrite) { output = NextFreeName(output); }
                else if (!s.mDuplicatesOverwrite) { throw new IOException("The output file exists already: " + output); }
            }
            var args = new XsltArgumentList();
            args.AddParam("ImageFolder", string.Empty, imageFolder ?? string.Empty);
            args.AddParam("OutputFile", string.Empty, output);
            // AddParam throws on a name already added, so a variable named exactly ImageFolder or
            // OutputFile stops the job here.
            foreach (var v in _variables) { args.AddParam(v.Key, string.Empty, v.Value ?? string.Empty); }
            IndexData.Transform(xslt, data, args, output, append);
            // Written back so callers can read the path actually used, which may be the numbered
            // one.
            s.OutputFile = output;

            // Reached only after the transform succeeded, so a failed job keeps its index file.
            if (s.mRemoveProcessedIndexFiles) { File.Delete(indexFile); }
        }

        /// <summary>
        /// Starts at 2, with the existing file counting as the first: report.xml gives
        /// report_2.xml, then report_3.xml.
        /// </summary>
        private static string NextFreeName(string file)
        {
            var dir = Path.GetDirectoryName(file);
            for (var n = 2; ; n++)
            {
                var candidate = Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + "_" + n + Path.GetExtension(file));
                if (!File.Exists(candidate)) { return candidate; }
            }
        }
    }

    /// <summary>A report: the index file through a stylesheet into a file in the temp folder.</summary>
    public class SimpleReport
    {
        public string XsltPath { get; set; }
        public string IndexPath { get; set; }
        public string ImagePath { get; set; }
        /// <summary>
        /// An empty or null value falls back to ",".
        /// </summary>
        public string Delimiter { get; set; }
        /// <summary>The index file's code page; 0 reads it as UTF-8.</summary>
        public int EncodingInt { get; set; }
        public bool ShowReport { get; set; }
        /// <summary>
        /// Set by ReportBuild to the temp file it wrote.
        /// </summary>
        public string ReportPath { get; set; }

        public void ReportBuild()
        {
            if (!File.Exists(IndexPath)) { throw new FileNotFoundException("Index file not found: " + IndexPath); }
            // With no field names or types, columns become Field1, Field2... of type Text, and no
            // rows are deduplicated and no images are moved.
            var data = IndexData.Build(IndexPath, string.IsNullOrEmpty(Delimiter) ? "," : Delimiter, string.Empty, string.Empty, ImagePath, EncodingInt, null, null);
            var xsl = new XslCompiledTransform();
            xsl.Load(XsltPath);
            // The extension follows the stylesheet's xsl:output method: html gives .html, text
            // gives .txt, and anything else gives .xml.
            var ext = xsl.OutputSettings.OutputMethod == XmlOutputMethod.Html ? "html" : xsl.OutputSettings.OutputMethod == XmlOutputMethod.Text ? "txt" : "xml";
            var report = Files.TempFileExt(ext, "Simple Software");
            var args = new XsltArgumentList();
            args.AddParam("ImageFolder", string.Empty, ImagePath ?? string.Empty);
            args.AddParam("IndexFile", string.Empty, IndexPath);
            IndexData.Transform(XsltPath, data, args, report, false);
            ReportPath = report;
            // Process.Start on a file path opens it with the program associated with its
            // extension.
            if (ShowReport) { Process.Start(report); }
        }
    }

    internal static class IndexData
    {
        /// <summary>
        /// Reads the index file into the export XML. Fields are named by fieldNames (split on the
        /// delimiter) or Field1, Field2...; a row whose unique-check fields repeat an earlier row's
        /// is left out. With moveTo set, each File field's image is moved into that folder.
        /// </summary>
        public static XmlDocument Build(string indexFile, string delimiter, string fieldNames, string fieldTypes, string imageFolder, int codePage, string uniqueFields, string moveTo)
        {
            // GetEncoding throws for a code page it doesn't know.
            var encoding = codePage > 0 ? Encoding.GetEncoding(codePage) : Encoding.UTF8;
            var names = Split(fieldNames, delimiter);
            var types = Split(fieldTypes, delimiter);
            // Unique field names are always split on ',', whatever the index delimiter is.
            var unique = new List<string>(Split(uniqueFields, ","));
            var seen = new HashSet<string>();
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("EXPORT"));
            var number = 0;
            // Each physical line is one row, so a quoted value can't span lines.
            foreach (var line in File.ReadAllLines(indexFile, encoding))
            {
                // Blank lines are skipped without taking a document number.
                if (string.IsNullOrWhiteSpace(line)) { continue; }
                var values = Split(line, delimiter);
                if (unique.Count > 0)
                {
                    var key = new StringBuilder();
                    for (var i = 0; i < values.Length; i++)
                    {
                        if (i < names.Length && unique.Exists(u => u.Trim().Equals(names[i], StringComparison.OrdinalIgnoreCase))) { key.Append(values[i]).Append('\u0001'); }
                    }
                    // Skipped rows don't take a number, so the numbers stay consecutive.
                    if (!seen.Add(key.ToString())) { continue; }
                }
                var document = root.AppendChild(doc.CreateElement("DOCUMENT"));
                ((XmlElement)document).SetAttribute("number", (++number).ToString());
                for (var i = 0; i < values.Length; i++)
                {
                    var type = i < types.Length ? types[i] : "Text";
                    var value = values[i];
                    if (type.Equals("File", StringComparison.OrdinalIgnoreCase) && value.Length > 0)
                    {
                        // A relative value is joined to the image folder; a full path, or a
                        // missing folder, keeps the value as it is.
                        var image = string.IsNullOrEmpty(imageFolder) || value.IsFullPath() ? value : Path.Combine(imageFolder, value);
                        if (moveTo != null && File.Exists(image))
                        {
                            var moved = Path.Combine(moveTo, Path.GetFileName(image));
                            // An image already in the target folder isn't moved; either way FILE
                            // gets the new path.
                            if (!string.Equals(Path.GetFullPath(image), moved, StringComparison.OrdinalIgnoreCase)) { Files.Move(image, moved, true, false, false); }
                            image = moved;
                        }
                        // The FILE element comes before the field's FIELD element, which still
                        // holds the value as written.
                        document.AppendChild(doc.CreateElement("FILE")).InnerText = image;
                    }
                    var field = (XmlElement)document.AppendChild(doc.CreateElement("FIELD"));
                    // A blank or missing name becomes Field plus the 1-based column, e.g. Field3
                    // for the third column.
                    field.SetAttribute("name", i < names.Length && names[i].Length > 0 ? names[i] : "Field" + (i + 1));
                    field.SetAttribute("type", type);
                    field.InnerText = value;
                }
            }
            return doc;
        }

        public static void Transform(string xsltFile, XmlDocument data, XsltArgumentList args, string output, bool append)
        {
            var xsl = new XslCompiledTransform();
            xsl.Load(xsltFile);
            // Cloned because the loaded settings are read-only; omitting the declaration when
            // appending keeps a second <?xml?> out of the middle of the file.
            var settings = xsl.OutputSettings.Clone();
            if (append) { settings.OmitXmlDeclaration = true; }
            // FileMode.Append creates the file when it doesn't exist.
            using (var stream = new FileStream(output, append ? FileMode.Append : FileMode.Create))
            using (var writer = XmlWriter.Create(stream, settings))
            {
                xsl.Transform(data, args, writer);
            }
        }

        /// <summary>Splits a delimited line; a value in double quotes keeps the delimiters inside it.</summary>
        public static string[] Split(string line, string delimiter)
        {
            var values = new List<string>();
            // Null or empty input gives no values at all rather than one empty value, so an empty
            // FIELD_NAMES means zero names.
            if (string.IsNullOrEmpty(line)) { return values.ToArray(); }
            if (string.IsNullOrEmpty(delimiter)) { delimiter = ","; }
            var current = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (c == '"')
                {
                    // Inside quotes a doubled quote is one literal quote; any other quote,
                    // wherever it stands, toggles quoting and is dropped, so a,"b,c",d gives a |
                    // b,c | d.
                    if (quoted && i + 1 < line.Length && line[i + 1] == '"') { current.Append('"'); i++; }
                    else { quoted = !quoted; }
                }
                else if (!quoted && string.CompareOrdinal(line, i, delimiter, 0, delimiter.Length) == 0)
                {
                    values.Add(current.ToString());
                    current.Clear();
                    // Skips the rest of the delimiter; the loop's i++ then steps past its last
                    // character.
                    i += delimiter.Length - 1;
                }
                else { current.Append(c); }
            }
            // The last value is always added, so "a," gives "a" and "".
            values.Add(current.ToString());
            return values.ToArray();
        }
    }
}

// Members of the product's shared helper library (Simple.FileFunctions) that only 006 calls:
// data files split beside PDFs, connection strings for logs, the event log, cloud
// OCR engine names.
// (MAPI mail, database updates, zip extraction, invoice line items, the job hand-off and web upload
// have files of their own.)
using System;
using System.Collections.Generic;

namespace Simple.FileFunctions
{
    /// <summary>
    /// A data file beside a PDF (same name, .xml or .json) holds records; Split hands out each element the root
    /// path (an XPath; a JSON file is read as the XML of JsonReaderWriterFactory, root element "root") selects,
    /// written again as a file of the same kind.
    /// </summary>
    public static class DataSplit
    {
        private static readonly string[] DataTypes = { "xml", "json" };

        public static string FindDataFile(string pdfFile)
        {
            foreach (var type in DataTypes)
            {
                var dataFile = pdfFile.SetType(type);
                if (System.IO.File.Exists(dataFile)) { return dataFile; }
            }
            return string.Empty;
        }

        public static bool IsDataFile(string fileName) { return FileTypes.IsInType(fileName, DataTypes); }

        public static List<string> Split(string dataFile, string rootPath)
        {
            var json = FileTypes.IsInType(dataFile, "json");
            var doc = new System.Xml.XmlDocument();
            if (json)
            {
                var bytes = System.IO.File.ReadAllBytes(dataFile);
                using (var reader = System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonReader(bytes, System.Xml.XmlDictionaryReaderQuotas.Max)) { doc.Load(reader); }
            }
            else { doc.Load(dataFile); }
            var records = new List<string>();
            foreach (System.Xml.XmlNode node in doc.SelectNodes(rootPath))
            {
                if (!json) { records.Add(node.OuterXml); continue; }
                // The record is written back as JSON: its element becomes the root of its own document.
                var record = new System.Xml.XmlDocument();
                var root = record.CreateElement("root");
                foreach (System.Xml.XmlAttribute attribute in node.Attributes) { root.SetAttribute(attribute.Name, attribute.Value); }
                root.InnerXml = node.InnerXml;
                record.AppendChild(root);
                using (var output = new System.IO.MemoryStream())
                {
                    using (var writer = System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonWriter(output, new System.Text.UTF8Encoding(false))) { record.WriteTo(writer); }
                    records.Add(new System.Text.UTF8Encoding(false).GetString(output.ToArray()));
                }
            }
            return records;
        }
    }

    public static class ConnectionSecrets
    {
        /// <summary>
        /// A pair whose name speaks of a secret (Password, Pwd, a key, token, secret or signature), its value quoted
        /// ("..", '..' or {..}) or not.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex Secret = new System.Text.RegularExpressions.Regex(
            @"(?<=^|;)[^;=]*(password|pwd|secret|token|key|signature)[^;=]*=\s*(""(?:[^""]|"""")*""|'(?:[^']|'')*'|\{(?:[^}]|\}\})*\}|[^;]*)\s*(;|$)",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// The connection string without the pairs that hold a secret; the rest is left as written. For example,
        /// "Server=db;User Id=sa;Password='a;b';" gives "Server=db;User Id=sa;".
        /// </summary>
        public static string Redact(string connectionString)
        {
            return Secret.Replace(connectionString ?? string.Empty, string.Empty);
        }
    }

    public static class EventLogWriter
    {
        /// <summary>Windows' event log isn't here: the error goes to the diagnostic log.</summary>
        public static void WriteError(string message, Exception ex, int eventId)
        {
            Diag.Error(message + " (" + eventId + ")", ex);
        }
    }

    /// <summary>
    /// A job's text engine that names a cloud OCR service rather than a local engine (FineReader, SimpleOCR, LLM):
    /// "Cloud:provider:model", e.g. "Cloud:OpenAI:gpt-4o". The model TextMarker, or none ("Cloud:AWS"), asks for
    /// the service's text output only; any other model reads the page as an image.
    /// </summary>
    public static class CloudOcrTarget
    {
        public const string TextMarker = "text";
        private const string Prefix = "Cloud:";

        public static bool IsCloudValue(string value) { return TryParse(value, out _, out _); }

        public static bool TryParse(string value, out string provider, out string model)
        {
            provider = string.Empty;
            model = string.Empty;
            value = (value ?? string.Empty).Trim();
            if (!value.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)) { return false; }
            var parts = value.Substring(Prefix.Length).Split(new[] { ':' }, 2);
            if (parts[0].Trim().Length == 0) { return false; }
            provider = parts[0].Trim();
            model = parts.Length > 1 && parts[1].Trim().Length > 0 ? parts[1].Trim() : TextMarker;
            return true;
        }
    }
}

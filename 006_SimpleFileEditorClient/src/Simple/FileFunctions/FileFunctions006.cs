// Members of the product's shared helper library (Simple.FileFunctions) that only 006 calls:
// data files split beside PDFs, connection strings for logs, the event log, cloud
// OCR engine names. Their jobs belong to later issues and throw until then, except where noted.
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
        public static string Redact(string connectionString) { throw new NotImplementedException("Connection strings in logs: a later issue."); }
    }

    public static class EventLogWriter
    {
        /// <summary>Windows' event log isn't here: the error goes to the diagnostic log.</summary>
        public static void WriteError(string message, Exception ex, int eventId)
        {
            Diag.Error(message + " (" + eventId + ")", ex);
        }
    }

    public static class CloudOcrTarget
    {
        public const string TextMarker = "text";
        public static bool IsCloudValue(string value) { throw new NotImplementedException("Cloud OCR: a later issue."); }
        public static bool TryParse(string value, out string provider, out string model) { throw new NotImplementedException("Cloud OCR: a later issue."); }
    }
}

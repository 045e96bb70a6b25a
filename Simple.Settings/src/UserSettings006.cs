// What 006 (the file editor client) asks of a loaded job besides its sections: where it was read
// from, saving it, the licence flags the host hands on, facts about its fields, and its log paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Simple.FileFunctions;

namespace Simple.Settings
{
    public partial class UserSettings
    {
        /// <summary>The job file last read or saved.</summary>
        public string ConfigFilePath { get; set; } = string.Empty;

        public bool ServerMode { get; set; }
        public bool ProLicensed { get; set; }
        public bool EmailLicensed { get; set; }
        public bool SharePointLicensed { get; set; }

        public bool HasICRField
        {
            get { return ConfigFile.Job.Index.FieldList.Any(f => f.Type == FieldType.ICR.ToString()); }
        }

        public bool HasTableField
        {
            get { return ConfigFile.Job.Index.FieldList.Any(f => f.Type == FieldType.Table.ToString()); }
        }

        public bool FastSaveAll { get { return ConfigFile.Job.Advanced.FastSaveAll; } }
        public bool FastCopy { get { return ConfigFile.Job.Advanced.FastCopy; } }
        public bool FastExport { get { return ConfigFile.Job.Advanced.FastExport; } }

        /// <summary>
        /// Whether every field template is fixed text: none holds a variable part of a template ("#",
        /// "@", "?", "*" or a %TOKEN% such as %DATE%). The tag replacement then takes %DATE% as a tag.
        /// </summary>
        public bool AllFixedStrings
        {
            get { return ConfigFile.Job.Index.FieldList.All(f => string.IsNullOrEmpty(f.Template) || f.Template.IndexOfAny("#@?*%".ToCharArray()) < 0); }
        }

        /// <summary>The names of the fields, in field order, for a field-select list.</summary>
        public List<string> FieldSelectList
        {
            get { return ConfigFile.Job.Index.FieldList.Select(f => f.Name).ToList(); }
        }

        /// <summary>
        /// Writes the job file. An empty name saves over the file the job was read from. With
        /// dialogMode the host shows its own dialog; nothing more is done here.
        /// </summary>
        public void SaveConfigFile(string fileName, bool dialogMode)
        {
            if (string.IsNullOrEmpty(fileName)) { fileName = ConfigFilePath; }
            if (string.IsNullOrEmpty(fileName)) { throw new ArgumentException("No job file name was given."); }
            var serializer = new XmlSerializer(typeof(ConfigFile));
            using (var writer = new StreamWriter(fileName, false, new System.Text.UTF8Encoding(false)))
            {
                serializer.Serialize(writer, ConfigFile);
            }
            ConfigFilePath = fileName;
        }

        /// <summary>
        /// The log file of the kind for the batch's day, in the job's log folder (JobLogFolder):
        /// for example Logs/Invoices/Batch_2024-05-01.txt beside Invoices.xml.
        /// </summary>
        public string GetLogPath(LogType logType, string fieldValue, DateTime batchTime, string user = "", string fileName = "")
        {
            var folder = JobLogFolder.Resolve(ConfigFilePath);
            if (folder == null) { return string.Empty; }
            return Path.Combine(folder, logType + "_" + batchTime.ToString("yyyy-MM-dd") + ".txt");
        }
    }

    public partial class AdvancedSettings
    {
        [XmlElement("FAST_SAVE_ALL")] public bool FastSaveAll { get; set; }
        [XmlElement("FAST_COPY")] public bool FastCopy { get; set; }
        [XmlElement("FAST_EXPORT")] public bool FastExport { get; set; }
    }
}

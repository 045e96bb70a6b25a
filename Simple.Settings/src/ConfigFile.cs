using System.Xml.Serialization;

namespace Simple.Settings
{
    /// <summary>
    /// The job file: &lt;SIMPLE_CONFIG&gt;&lt;JALNONIX_JOB&gt; with one element per section
    /// (BATCH, SCAN, INDEX, ADVANCED, ...) and one per value, named as the setting in capitals.
    /// </summary>
    [XmlRoot("SIMPLE_CONFIG")]
    public partial class ConfigFile
    {
        [XmlElement("JALNONIX_JOB")]
        public JalnoNixJob Job { get; set; } = new JalnoNixJob();
    }

    public partial class JalnoNixJob
    {
        [XmlElement("BATCH")]
        public BatchSettings Batch { get; set; } = new BatchSettings();

        [XmlElement("SCAN")]
        public ScanSettings Scan { get; set; } = new ScanSettings();

        [XmlElement("INDEX")]
        public IndexSettings Index { get; set; } = new IndexSettings();

        [XmlElement("ADVANCED")]
        public AdvancedSettings Advanced { get; set; } = new AdvancedSettings();
    }

    public partial class BatchSettings
    {
        /// <summary>The flag file that lies beside the scanned files while a scan runs.</summary>
        [XmlElement("STOP_FILE")]
        public string StopFile { get; set; } = "STOPFILE.txt";
    }

    public partial class ScanSettings
    {
        [XmlElement("ENABLE_ISIS")]
        public bool EnableIsis { get; set; }

        /// <summary>Offer to continue the batch when the scanner runs out of pages.</summary>
        [XmlElement("SHOW_PROMPT")]
        public bool ShowPrompt { get; set; } = true;
    }

    public partial class IndexSettings
    {
        [XmlElement("FILENAME_SEPARATOR")]
        public string FilenameSeparator { get; set; } = " - ";
    }

    public partial class AdvancedSettings
    {
        [XmlElement("FILE_NUMBER_LENGTH")]
        public int FileNumberLength { get; set; } = 4;
    }
}

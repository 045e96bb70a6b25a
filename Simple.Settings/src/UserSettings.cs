using System.IO;
using System.Xml.Serialization;

namespace Simple.Settings
{
    /// <summary>
    /// The settings of one job, read from its job file (/SIMPLE_CONFIG/JALNONIX_JOB/...).
    /// </summary>
    public partial class UserSettings
    {
        public UserSettings()
        {
            ConfigFile = new ConfigFile();
        }

        public ConfigFile ConfigFile { get; set; }

        /// <summary>
        /// Reads the job file. Sections and values the file leaves out keep their defaults.
        /// </summary>
        public void OpenConfigFile(string fileName)
        {
            var serializer = new XmlSerializer(typeof(ConfigFile));
            using (var reader = File.OpenText(fileName))
            {
                ConfigFile = (ConfigFile)serializer.Deserialize(reader);
            }
            ConfigFilePath = fileName;
        }
    }
}

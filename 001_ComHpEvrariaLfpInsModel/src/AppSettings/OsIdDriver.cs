namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Xml.Serialization;

    /// <summary>
    /// This defines the OS Driver
    /// </summary>
    public class OsIdDriver
    {
        /// <summary>
        /// Gets or sets OSType
        /// </summary>
        [XmlAttribute("OS_Type")]
        public string OSType { get; set; }

        /// <summary>
        /// Gets or sets FilePath
        /// </summary>
        [XmlElement("File_Path")]
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets ExtensionFilePath
        /// </summary>
        [XmlElement("ExtensionFile_Path")]
        public string ExtensionFilePath { get; set; }

        /// <summary>
        /// Gets or sets VersionNumber
        /// </summary>
        [XmlElement("Version_Number")]
        public string VersionNumber { get; set; }

        /// <summary>
        /// Gets or sets FeatureSizeMB
        /// </summary>
        [XmlElement("FeatureSize_Mb")]
        public float FeatureSizeMB { get; set; }
    }
}

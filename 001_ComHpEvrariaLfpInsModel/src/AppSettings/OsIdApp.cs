namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Xml.Serialization;

    /// <summary>
    /// Defines the OS ID App
    /// </summary>
    public class OsIdApp
    {
        /// <summary>
        /// Gets or sets OSType
        /// </summary>
        [XmlAttribute("OS_Type")]
        public string OSType { get; set; }

        /// <summary>
        /// Gets or sets InstallerPath
        /// </summary>
        [XmlElement("Installer_Path")]
        public string InstallerPath { get; set; }

        /// <summary>
        /// Gets or sets InstallerArguments
        /// </summary>
        [XmlElement("Installer_Arguments")]
        public string InstallerArguments { get; set; }

        /// <summary>
        /// Gets or sets WaitForExit
        /// </summary>
        [XmlElement("WaitForExit")]
        public bool WaitForExit { get; set; }

        /// <summary>
        /// Gets or sets FeatureSizeMB
        /// </summary>
        [XmlElement("FeatureSize_Mb")]
        public float FeatureSizeMB { get; set; }

        /// <summary>
        /// Gets or sets VersionNumber
        /// </summary>
        [XmlElement("Version_Number")]
        public string VersionNumber { get; set; }

        /// <summary>
        /// Gets or sets Visible
        /// </summary>
        [XmlElement("Visible")]
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets Uninstall
        /// </summary>
        [XmlElement("Uninstall")]
        public bool Uninstall { get; set; }

        /// <summary>
        /// Gets or sets UninstallCommand
        /// </summary>
        [XmlElement("UninstallCommand")]
        public string UninstallCommand { get; set; }

        /// <summary>
        /// Gets or sets RegisterInstallation
        /// </summary>
        [XmlElement("RegisterInstallation")]
        public bool RegisterInstallation { get; set; }

        /// <summary>
        /// Gets or sets RegistryEntry
        /// </summary>
        [XmlElement("Registry_Entry")]
        public string RegistryEntry { get; set; }
    }
}

namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines the SKUConfigurationData class
    /// </summary>
    public class SKUConfigurationData
    {
        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [XmlAttribute("Id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets SkuName
        /// </summary>
        [XmlAttribute("SKUName")]
        public string SkuName { get; set; }

        /// <summary>
        /// Gets or sets SkuFamily
        /// </summary>
        [XmlAttribute("SKUFamily")]
        public string SkuFamily { get; set; }

        /// <summary>
        /// Gets or sets PrinterFamily
        /// </summary>
        [XmlAttribute("PrinterFamily")]
        public string PrinterFamily { get; set; }

        /// <summary>
        /// Gets or sets NameToDisplay
        /// </summary>
        [XmlAttribute("NameToDisplay")]
        public string NameToDisplay { get; set; }

        /// <summary>
        /// Gets or sets IccProfilesSupported
        /// </summary>
        [XmlAttribute("IccProfilesSupported")]
        public bool IccProfilesSupported { get; set; }

        /// <summary>
        /// Gets or sets UsbSupported
        /// </summary>
        [XmlAttribute("UsbSupported")]
        public bool UsbSupported { get; set; }

        /// <summary>
        /// Gets or sets SkuOSList
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("SKU_OS_Supported")]
        [XmlArrayItem("SKU_OS_ID", typeof(SkuOS))]
        public List<SkuOS> SkuOSList { get; set; }
    }
}

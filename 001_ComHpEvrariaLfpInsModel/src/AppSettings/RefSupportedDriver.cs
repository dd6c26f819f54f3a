namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Xml.Serialization;

    /// <summary>
    /// This defines the driver reference
    /// </summary>
    public class RefSupportedDriver
    {
        /// <summary>
        /// Gets or sets IdRefSupportedDriver
        /// </summary>
        [XmlAttribute("IdRefSupportedDriver")]
        public string IdRefSupportedDriver { get; set; }

        /// <summary>
        /// Gets or sets DriverName
        /// </summary>
        [XmlAttribute("DriverName")]
        public string DriverName { get; set; }

        /// <summary>
        /// Gets or sets DriverType
        /// </summary>
        [XmlAttribute("DriverType")]
        public string DriverType { get; set; }

        /// <summary>
        /// Gets or sets Mandatory
        /// </summary>
        [XmlAttribute("Mandatory")]
        public bool Mandatory { get; set; }

        /// <summary>
        /// Gets or sets IsSelected
        /// </summary>
        [XmlAttribute("IsSelected")]
        public bool IsSelected { get; set; }
    }
}

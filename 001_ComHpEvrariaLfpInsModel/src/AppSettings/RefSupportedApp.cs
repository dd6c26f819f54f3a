namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Xml.Serialization;

    /// <summary>
    /// This defines the application reference
    /// </summary>
    public class RefSupportedApp
    {
        /// <summary>
        /// Gets or sets IdRefSupportedApp
        /// </summary>
        [XmlAttribute("IdRefSupportedApp")]
        public string IdRefSupportedApp { get; set; }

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

namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Xml.Serialization;

    /// <summary>
    /// Languages Configuration Data
    /// </summary>
    public class LanguageConfigData
    {
        /// <summary>
        /// Gets or sets Name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Code
        /// </summary>
        [XmlAttribute("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets LocaleDescription
        /// </summary>
        [XmlAttribute("locale_description")]
        public string LocaleDescription { get; set; }
    }
}

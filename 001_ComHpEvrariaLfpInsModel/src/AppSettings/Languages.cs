namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// Languages definition
    /// </summary>
    public class Languages
    {
        /// <summary>
        /// Gets or sets the Supported Languages List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("supported_Langs_List")]
        [XmlArrayItem("Lang_ID", typeof(LanguageConfigData))]
        public List<LanguageConfigData> SupportedLanguagesList { get; set; }

        /// <summary>
        /// Gets or sets the Languages Path
        /// </summary>
        [XmlElement("lang_Path")]
        public string LangPath { get; set; }
    }
}

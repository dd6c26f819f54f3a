namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// This defines the application
    /// </summary>
    public class App
    {
        /// <summary>
        /// Gets or sets Description
        /// </summary>
        [XmlAttribute("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets App id
        /// </summary>
        [XmlAttribute("Id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets OS List
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("OS_List")]
        [XmlArrayItem("OS_ID", typeof(OsIdApp))]
        public List<OsIdApp> OSList { get; set; }
    }
}

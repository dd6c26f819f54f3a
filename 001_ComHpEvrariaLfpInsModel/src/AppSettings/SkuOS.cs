namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines SkuOS
    /// </summary>
    public class SkuOS
    {
        /// <summary>
        /// Gets or sets OS_Name
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "This must be as xml configuration file")]
        [XmlAttribute("OS_Name")]
        public string OS_Name { get; set; }

        /// <summary>
        /// Gets or sets RefSupportedDriverList
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("RefSupportedDrivers")]
        [XmlArrayItem("RefSupportedDriver", typeof(RefSupportedDriver))]
        public List<RefSupportedDriver> RefSupportedDriverList { get; set; }

        /// <summary>
        /// Gets or sets RefSupportedAppList
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("RefSupportedApplications")]
        [XmlArrayItem("RefSupportedApp", typeof(RefSupportedApp))]
        public List<RefSupportedApp> RefSupportedAppList { get; set; }

        /// <summary>
        /// Gets or sets RefSupportedPromotionList
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This must be a list")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "This must be a list")]
        [XmlArray("RefSupportedPromotions")]
        [XmlArrayItem("RefSupportedPromotion", typeof(RefSupportedPromotion))]
        public List<RefSupportedPromotion> RefSupportedPromotionList { get; set; }
    }
}

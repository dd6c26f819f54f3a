/*
 * Root of the XML settings document that ConfigurationManager reads and writes, holding the list
 * of selected components. The XmlInclude attributes let the list hold driver and app components,
 * which the serializer marks with xsi:type so they load back as their own classes.
 */
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Installation
{
    [Serializable]
    [XmlRoot("HPLFI", Namespace = "", IsNullable = false)]
    [XmlInclude(typeof(InstallDriverConfigurationVM))]
    [XmlInclude(typeof(InstallAppConfigurationVM))]
    public class InstallationConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the InstallationConfiguration class.
        /// </summary>
        public InstallationConfiguration()
        {
        }
        /// <summary>
        /// Gets Components Selected List
        /// </summary>
        [XmlArray("ComponentsSelected")]
        [XmlArrayItem("Component", Type = typeof(InstallConfigurationBase))]
        public System.Collections.ObjectModel.Collection<InstallConfigurationBase> ComponentsSelectedList
        {
            // A getter alone is enough, because XmlSerializer fills the existing collection by
            // calling Add while loading.
            get { return this.componentsSelectedList; }
        }
        private System.Collections.ObjectModel.Collection<InstallConfigurationBase> componentsSelectedList = new System.Collections.ObjectModel.Collection<InstallConfigurationBase>();

    }
}

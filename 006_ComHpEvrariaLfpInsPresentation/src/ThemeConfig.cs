/*
 * Maps a theme configuration XML document, with root element ThemeConfig and no namespace, onto
 * the properties Theme reads. InterfaceFileName names a second XAML file, and Dependencies holds
 * one Dependency element per skin name, resolved later through SkinManager.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    [XmlRoot("ThemeConfig", Namespace = "", IsNullable = false), System.Serializable()]
    public class ThemeConfig
    {
        [XmlElement]
        public string AssemblyFileName { get; set; }

        [XmlElement]
        public string Description { get; set; }

        [XmlElement]
        public string EntryPoint { get; set; }

        [XmlElement]
        public string InterfaceFileName { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string VersionNumber { get; set; }

        [XmlArray("Dependencies")]
        [XmlArrayItem("Dependency", typeof(string))]
        public List<string> Dependencies { get; set; }
    }
}

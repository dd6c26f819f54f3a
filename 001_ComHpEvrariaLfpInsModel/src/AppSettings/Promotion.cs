namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    /// <summary>
    /// This defines the Promotion
    /// </summary>
    public class Promotion
    {
        /// <summary>
        /// Gets or sets Description
        /// </summary>
        [XmlAttribute("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets id
        /// </summary>
        [XmlAttribute("Id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the Image_Path
        /// </summary>
        [XmlElement("Image_Path")]
        public string ImagePath { get; set; }

        /// <summary>
        /// Gets or sets the image path 2
        /// </summary>
        [XmlElement("Image_Path2")]
        public string ImagePath2 { get; set; }

        /// <summary>
        /// Gets or sets Url
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "This url must be a string")]
        [XmlElement("URL")]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets Time
        /// </summary>
        [XmlElement("Time")]
        public int Time { get; set; }
    }
}

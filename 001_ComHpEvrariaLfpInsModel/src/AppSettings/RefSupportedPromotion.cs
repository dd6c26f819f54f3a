namespace Com.Hp.Evraria.Lfp.Ins.Model.AppSettings
{
    using System.Xml.Serialization;

    /// <summary>
    /// This defines the promotion reference
    /// </summary>
    public class RefSupportedPromotion
    {
        /// <summary>
        /// Gets or sets IdRefSupportedPromotion
        /// </summary>
        [XmlAttribute("IdRefSupportedPromotion")]
        public string IdRefSupportedPromotion { get; set; }

    }
}

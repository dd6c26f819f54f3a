using System.Runtime.Serialization;

namespace IccSyncCommonModels.Models
{
    /// <summary>
    /// One entry of a printer's profile list: the name the profile is fetched by and its revision.
    /// </summary>
    [DataContract(Namespace = Namespace)]
    public class CommonProfile
    {
        public const string Namespace = "http://schemas.datacontract.org/2004/07/IccSyncCommonModels.Models";

        [DataMember]
        public string MediaRevision { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}

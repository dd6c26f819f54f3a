using IccSyncCommonModels.Models;
using System.ServiceModel;

namespace IccLionConnector.Contracts
{
    /// <summary>
    /// The SOAP service of a Lion printer that lists its colour profiles and hands out their bytes.
    /// </summary>
    [ServiceContract]
    public interface ILionPaperManagement
    {
        [OperationContract]
        CommonProfile[] GetProfileList();

        [OperationContract]
        byte[] GetProfile(string name);
    }
}

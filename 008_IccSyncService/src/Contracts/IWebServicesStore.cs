using IccSyncCommon.Models;

namespace IccSyncCommon.Contracts
{
    /// <summary>
    /// Gives the web service client that speaks to a printer kind.
    /// </summary>
    public interface IWebServicesStore
    {
        IWebServiceClient GetWebService(DeviceModel model);
    }
}

using IccLionConnector.Contracts;
using IccSyncCommon.Contracts;
using IccSyncCommonModels.Models;
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace IccLionConnector.Services
{
    /// <summary>
    /// Reads the profiles of a Lion printer through its Paper Management SOAP service.
    /// </summary>
    public class LionWebService : IWebServiceClient
    {
        private const string ServicePath = "PaperManagement";
        private readonly ILionClientFactory m_clientFactory;

        public LionWebService(ILionClientFactory clientFactory)
        {
            m_clientFactory = clientFactory;
        }

        /// <summary>
        /// Lion printers report no profile list version.
        /// </summary>
        public Task<string> GetProfileListVersionRequest(Uri printerUri)
        {
            return Task.FromResult("Unknown error");
        }

        public Task<CommonProfile[]> GetProfileListRequest(Uri printerUri)
        {
            return Task.Run(() => Call(printerUri, service => service.GetProfileList()));
        }

        public Task<byte[]> GetProfileAsync(Uri printerUri, CommonProfile profile)
        {
            return Task.Run(() =>
            {
                try
                {
                    return Call(printerUri, service => service.GetProfile(profile.Name)) ?? new byte[0];
                }
                catch (Exception)
                {
                    return new byte[0];
                }
            });
        }

        private T Call<T>(Uri printerUri, Func<ILionPaperManagement, T> operation)
        {
            ILionPaperManagement channel = m_clientFactory.GetChannel(new Uri(printerUri, ServicePath));
            T result = operation(channel);
            // Closed, not aborted: under Mono, aborting a channel also disposes the shared factory.
            ((ICommunicationObject)channel).Close();
            return result;
        }
    }
}

/*
 * Maps each supported device model to its web service client, filled once at construction with the
 * Dune and Lion clients.
 */
using IccDuneConnector.Services;
using IccLionConnector.Services;
using IccSyncCommon.Contracts;
using IccSyncCommon.Models;
using System;
using System.Collections.Generic;

namespace IccSyncService.Services
{
    public class WebServicesStore : IWebServicesStore
    {
        private readonly IDictionary<DeviceModel, IWebServiceClient> m_mapping = new Dictionary<DeviceModel, IWebServiceClient>();
        public WebServicesStore(DuneWebService duneWebService, LionWebService lionWebService)
        {
            m_mapping.Add(DeviceModel.Dune, duneWebService);
            m_mapping.Add(DeviceModel.Lion, lionWebService);
        }

        public IWebServiceClient GetWebService(DeviceModel model)
        {
            if (!m_mapping.TryGetValue(model, out IWebServiceClient client))
            {
                // Any other model throws; the update service's callers catch this and count the
                // request as failed.
                throw new PlatformNotSupportedException($"Model {model} not found in mapping");
            }
            return client;
        }
    }
}

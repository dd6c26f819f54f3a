/*
 * Declares reading the service configuration and loading an external configuration.
 */
using IccSyncCommon.Models;

namespace IccSyncService.Contracts
{
    public interface IConfigReaderService
    {
        ConfigService ReadConfig();
        void LoadExternalConfig();
    }
}

namespace IccSyncCommon.Models
{
    /// <summary>
    /// The service configuration returned by IConfigReaderService.
    /// </summary>
    public class ConfigService
    {
    }
}

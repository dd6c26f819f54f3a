using IccSyncCommonModels.Models;
using System;
using System.Threading.Tasks;

namespace IccSyncCommon.Contracts
{
    /// <summary>
    /// Asks one kind of printer for its profile list version, its profile list and a profile's bytes.
    /// </summary>
    public interface IWebServiceClient
    {
        /// <summary>The version, or "Unknown error" when the printer gives none.</summary>
        Task<string> GetProfileListVersionRequest(Uri printerUri);
        Task<CommonProfile[]> GetProfileListRequest(Uri printerUri);
        /// <summary>The profile's bytes, or an empty array when the download fails.</summary>
        Task<byte[]> GetProfileAsync(Uri printerUri, CommonProfile profile);
    }
}

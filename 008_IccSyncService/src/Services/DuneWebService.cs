/*
 * Fetches a printer's profile list version, its profile list and each profile's bytes with GET
 * requests relative to the printer's base URI, all through one HttpClient whose timeout comes from
 * the configured constants. The version and profile requests swallow every exception and return a
 * marker string or an empty array instead. The list request lets HTTP and JSON errors reach the
 * caller.
 */
using IccSyncCommon.Contracts;
using IccSyncCommon.Services;
using IccSyncCommonModels.Models;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace IccDuneConnector.Services
{
    /// <summary>
    /// Reads the profiles of a Dune printer over HTTP: icc/version, icc/profiles (a JSON list) and
    /// icc/profiles/{name} (the profile's bytes).
    /// </summary>
    public class DuneWebService : IWebServiceClient
    {
        private readonly HttpClient m_httpClient;

        public DuneWebService(IOptions<AppConstants> constants)
        {
            m_httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(constants.Value.WebserviceTimeOut) };
        }

        public async Task<string> GetProfileListVersionRequest(Uri printerUri)
        {
            try
            {
                return await m_httpClient.GetStringAsync(new Uri(printerUri, "icc/version"));
            }
            catch (Exception)
            {
                return "Unknown error";
            }
        }

        public async Task<CommonProfile[]> GetProfileListRequest(Uri printerUri)
        {
            string json = await m_httpClient.GetStringAsync(new Uri(printerUri, "icc/profiles"));
            // System.Text.Json matches property names case-sensitively by default, so differently
            // cased JSON keys leave the CommonProfile properties at their defaults.
            return JsonSerializer.Deserialize<CommonProfile[]>(json);
        }

        public async Task<byte[]> GetProfileAsync(Uri printerUri, CommonProfile profile)
        {
            try
            {
                // Escaping keeps a profile name with spaces or slashes as one path segment, e.g.
                // "A/B" becomes "A%2FB".
                return await m_httpClient.GetByteArrayAsync(new Uri(printerUri, "icc/profiles/" + Uri.EscapeDataString(profile.Name)));
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }
    }
}

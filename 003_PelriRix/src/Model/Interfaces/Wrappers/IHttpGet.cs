using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelriRix.Model.Interfaces.Wrappers
{
    public interface IHttpGet
    {
        /// <summary>
        /// Gets information from a given website.
        /// </summary>
        /// <param name="c">Client to use.</param>
        /// <param name="url">Url to fetch from.</param>
        /// <returns>Byte array output.</returns>
        public Task<byte[]> GetAsync(HttpClient c, string url);

        /// <summary>
        /// Writes the response body into s. The caller owns s and disposes it.
        /// </summary>
        public Task GetAsyncToStream(HttpClient c, string uri, Stream s);
    }
}

/*
 * Performs GET requests on a caller-supplied HttpClient, returning the body as bytes or copying it
 * into a stream.
 */
namespace HooksService.Model.Wrappers
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.IO;
    using Interfaces;

    /// <summary>
    /// Wraps HttpClient for mocking
    /// </summary>
    public class HttpGetWrapper : IHttpGet
    {
        /// <summary>
        /// A non-success status makes EnsureSuccessStatusCode throw HttpRequestException before the
        /// body is read. The response is disposed here; the client is not.
        /// </summary>
        public async Task<byte[]> GetAsync(HttpClient c, string uri)
        {
            using (HttpResponseMessage response = await c.GetAsync(uri))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        /// <summary>
        /// The caller owns the stream; it is not flushed or rewound here.
        /// </summary>
        public async Task GetAsyncToStream(HttpClient c, string uri, Stream s)
        {
            using (HttpResponseMessage response = await c.GetAsync(uri))
            {
                response.EnsureSuccessStatusCode();
                await response.Content.CopyToAsync(s);
            }
        }
    }
}

/*
 * Implements IHttpGet on a caller-supplied HttpClient. Each method sends a GET, throws
 * HttpRequestException on a non-success status, and then either returns the body as bytes or
 * copies it into the given stream.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces.Wrappers;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Wrappers
{
    public class HttpGetWrapper : IHttpGet
    {
        public async Task<byte[]> GetAsync(HttpClient c, string uri)
        {
            using var response = await c.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        public async Task GetAsyncToStream(HttpClient c, string uri, Stream s)
        {
            using var response = await c.GetAsync(uri);
            response.EnsureSuccessStatusCode();
            await response.Content.CopyToAsync(s);
        }
    }
}

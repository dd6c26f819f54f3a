/*
 * Abstracts HTTP GET calls made through a caller-supplied HttpClient, returning the body as bytes
 * or writing it into a stream.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace HooksService.Model.Wrappers.Interfaces
{
    public interface IHttpGet
    {
        Task<byte[]> GetAsync(HttpClient c, string url);
        Task GetAsyncToStream(HttpClient c, string uri, Stream s);
    }
}

/*
 * Puts HTTP GET calls behind an interface over a caller-supplied HttpClient, returning bytes or
 * writing into a given Stream.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces.Wrappers
{
    public interface IHttpGet
    {
        Task<byte[]> GetAsync(HttpClient c, string url);
        Task GetAsyncToStream(HttpClient c, string uri, Stream s);
    }
}

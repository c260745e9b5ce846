/*
 * Contract for an HTTP client with a settable auth token. The string methods return text. The Raw
 * methods return the whole HttpResponseMessage, leaving status checks and disposal to the caller.
 * Only the Raw set offers PUT, and only the string set offers PATCH.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Network
{
    // ApiService 인터페이스 (App별 업무 서버 REST GET/POST/PATCH/DELETE)
    public interface IApiService
    {
        void SetAuthToken(string token);
        string GetAuthToken();
        Task<string> GetAsync(string endpoint);
        Task<string> PostAsync(string endpoint, object body);
        Task<string> PatchAsync(string endpoint, object body);
        Task<string> DeleteAsync(string endpoint);
        Task<HttpResponseMessage> PostRawAsync(string endpoint, object body);
        Task<HttpResponseMessage> PutRawAsync(string endpoint, object body);
        Task<HttpResponseMessage> DeleteRawAsync(string endpoint);
        Task<HttpResponseMessage> GetRawAsync(string endpoint);
    }
}

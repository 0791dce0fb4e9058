/*
 * HTTP client contract: authenticate against a URL to obtain a header dictionary, send GET and
 * POST requests that return strings, and expose its cache and configuration.
 */
using Client.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Common.Interfaces
{
    public interface IHttpClientEvo
    {
        Task<Dictionary<string, string>> ExecuteAuthenticationAsync(string fullUrl);

        Task<string> GetAsync(HttpClientData httpClientData);

        ICacheInMemory GetCacheInMemory();

        IHttpConfigEvo GetHttpConfigEvo();

        Task<string> PostAsync<T>(HttpClientData httpClientData, T value);
    }
}

using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces
{
    /// <summary>
    /// Signs in to one service and puts the sign-in data on each request to it.
    /// </summary>
    public interface IAuthenticateHandler
    {
        Task<IDictionary<string, string>> GetAuthenticationAsync(HttpClientConfiguration httpClientConfiguration);

        void SetAuthenticationData(HttpRequestMessage request, IDictionary<string, string> data);
    }
}

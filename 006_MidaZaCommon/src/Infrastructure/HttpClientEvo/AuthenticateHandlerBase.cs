using MidaZa.Common.Infrastructure.HttpClientEvo.Exceptions;
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo
{
    /// <summary>
    /// Base of the sign-in handlers: each entry of the sign-in data becomes a request header.
    /// </summary>
    public abstract class AuthenticateHandlerBase : IAuthenticateHandler
    {
        protected readonly IHttpClientFactory _httpClientFactory;

        protected AuthenticateHandlerBase(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Returns the body of a successful sign-in; a refused one throws with the body as message.
        /// </summary>
        protected static async Task<string> EnsureAuthenticateIsValidAsync(HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                throw new InvalidUsernamePasswordException(content);

            return content;
        }

        public abstract Task<IDictionary<string, string>> GetAuthenticationAsync(HttpClientConfiguration httpClientConfiguration);

        public void SetAuthenticationData(HttpRequestMessage request, IDictionary<string, string> data)
        {
            foreach (var item in data)
            {
                request.Headers.Remove(item.Key);
                request.Headers.Add(item.Key, item.Value);
            }
        }
    }
}

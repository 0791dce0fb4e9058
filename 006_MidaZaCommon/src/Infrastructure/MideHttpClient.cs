using MidaZa.Domain.Interfaces;
using System.Collections.Generic;
using System.Net.Http;

namespace MidaZa.Common.Infrastructure
{
    /// <summary>
    /// HTTP client of the Mide services: the sign-in data becomes the headers of every request.
    /// </summary>
    public abstract class MideHttpClient
    {
        /// <summary>
        /// Header of the Mide token, read by MideTokenAuthorizeFilterAttribute.
        /// </summary>
        protected const string MIDeAuthorizationToken = "AuthorizationToken";

        protected HttpClient HttpClient { get; }

        protected IMideHttpConfig MideHttpConfig { get; }

        protected MideHttpClient(HttpClient httpClient, IMideHttpConfig mideHttpConfig)
        {
            HttpClient = httpClient;
            MideHttpConfig = mideHttpConfig;
        }

        /// <summary>
        /// Lets a subclass add its own entries to fresh sign-in data before it is sent.
        /// </summary>
        protected virtual void AfterRenewAuthenticationData(IDictionary<string, string> authData)
        {
        }

        public void RenewAuthenticationData(IDictionary<string, string> authData)
        {
            AfterRenewAuthenticationData(authData);

            foreach (var item in authData)
            {
                HttpClient.DefaultRequestHeaders.Remove(item.Key);
                HttpClient.DefaultRequestHeaders.Add(item.Key, item.Value);
            }
        }
    }
}

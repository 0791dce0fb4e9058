/*
 * Builds the HttpClientConfiguration for the authenticated clients from runtime app config. It
 * reads the Mide and portal base URLs and the portal key, and wraps the Mide user and password in
 * a NetworkCredential. The two timeouts are fixed constants rather than config values. Every call
 * rereads all of these values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Tasks;
using MidaZa.Common.Infrastructure.HttpClientEvo.Extensions;
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using MidaZa.Domain.Interfaces;

namespace MidaZa.Common.Infrastructure.HttpClientEvo
{
    [ExcludeFromCodeCoverage]
    public class HttpClientSettings : IHttpClientSettings
    {
        /// <summary>
        /// Timeout for each send in the delegating handler and for the portal sign-in POST.
        /// </summary>
        private const int TimeoutHttpClientInSeconds = 30;
        /// <summary>
        /// How long sign-in results stay in the token store: 1700 s is 28 min 20 s.
        /// </summary>
        private const int TimeoutMemoryCacheInSeconds = 1700;
        private readonly IRuntimeAppConfig _runtimeAppConfig;
        /// <summary>
        /// Fails fast, before any HTTP call, when either value is missing. Empty and
        /// whitespace-only strings count as missing.
        /// </summary>
        private async Task<(string user, string password)> GetUserAndPasswordAsync()
        {
            var mideUser = await _runtimeAppConfig.GetMideCredentialUserAsync();
            if (string.IsNullOrWhiteSpace(mideUser))
                throw new InvalidOperationException("mideUser can not be null or empty");

            var mideUserPassword = await _runtimeAppConfig.GetMideCredentialPasswordAsync();
            if (string.IsNullOrWhiteSpace(mideUserPassword))
                throw new InvalidOperationException("mideUserPassword can not be null or empty");

            return (mideUser, mideUserPassword);
        }

        public async Task<HttpClientConfiguration> GetConfigurationAsync()
        {
            var baseAddress = await _runtimeAppConfig.GetMideUrlBaseAsync();
            var portalBaseAddress = await _runtimeAppConfig.GetPortalUrlBaseAsync();
            var portalKey = await _runtimeAppConfig.GetPortalKeyAsync();

            // The credential check runs after the three reads above, so config is read even when
            // it then fails.
            var (user, password) = await GetUserAndPasswordAsync();

            var credential = new NetworkCredential(user, password);

            // new Uri throws UriFormatException on an empty or relative string. An unset Mide or
            // portal URL therefore fails here, even for a client that only uses the other address.
            return new HttpClientConfiguration
            {
                BaseAddress = new Uri(baseAddress),
                PortalBaseAddress = new Uri(portalBaseAddress),
                Credential = credential,
                TimeoutHttpClientInSeconds = TimeoutHttpClientInSeconds,
                TimeoutMemoryCacheInSeconds = TimeoutMemoryCacheInSeconds,
                PortalKey = portalKey
            };
        }

        public HttpClientSettings(IRuntimeAppConfig runtimeAppConfig)
        {
            _runtimeAppConfig = runtimeAppConfig;
        }
    }
}

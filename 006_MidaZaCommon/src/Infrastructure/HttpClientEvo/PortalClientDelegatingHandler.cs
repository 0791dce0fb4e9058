/*
 * Handler for the portal client. It only sets ClientName to "Portal", which makes the base pick
 * PortalAuthenticationStrategy, the AuthorizationToken cache key and the portal authenticate
 * handler.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using Polly.Retry;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo
{
    [ExcludeFromCodeCoverage]
    public class PortalClientDelegatingHandler : HttpClientDelegatingHandler
    {

        public PortalClientDelegatingHandler(IHttpClientSettings httpClientSettings,
            IAuthenticateHandlerFactory authenticateHandlerFactory,
            IAuthenticationTokenStore authenticationTokenStore,
            IAuthenticationStrategyFactory authenticationStrategyFactory,
            AsyncRetryPolicy retryPolicies) :
            base(httpClientSettings, authenticateHandlerFactory,
                authenticationTokenStore, authenticationStrategyFactory, retryPolicies)
        {
            // Must match the factories' "Portal" case exactly, since they compare
            // case-sensitively; any other value throws on the first send.
            ClientName = "Portal";
        }
    }
}

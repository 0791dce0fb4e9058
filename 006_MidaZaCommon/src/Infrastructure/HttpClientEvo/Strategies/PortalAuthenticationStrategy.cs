/*
 * Signs in to the portal through the injected handler. It stores the result in the token store
 * under "AuthorizationToken" for TimeoutMemoryCacheInSeconds, the key
 * AuthenticationStrategyFactory gives the "Portal" client. A null result becomes
 * UnexpectedHttpResponseException, and nothing is stored.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using MidaZa.Domain.Exceptions;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Strategies
{
    [ExcludeFromCodeCoverage]
    public class PortalAuthenticationStrategy
        : IAuthenticationStrategy
    {
        private readonly IPortalAuthenticateHandler _authenticateHandler;
        private readonly IAuthenticationTokenStore _authenticationTokenStore;
        public async Task<IDictionary<string, string>> AuthenticateAsync(HttpClientConfiguration config)
        {
            var result = await _authenticateHandler
                 .GetAuthenticationAsync(config);

            // PortalAuthenticate returns null on any failure, so a portal sign-in error first
            // surfaces as an exception here. The message carries no cause.
            if (result == null)
                throw new UnexpectedHttpResponseException("Error on RefreshToken");

            // With HttpClientSettings' values the token is kept for 1700 seconds.
            _authenticationTokenStore.SetAuthenticateToken(result, config.TimeoutMemoryCacheInSeconds,
                "AuthorizationToken");

            return result;
        }

        public PortalAuthenticationStrategy(IPortalAuthenticateHandler authenticateHandler,
            IAuthenticationTokenStore authenticationTokenStore)
        {
            _authenticateHandler = authenticateHandler;
            _authenticationTokenStore = authenticationTokenStore;
        }
    }

}

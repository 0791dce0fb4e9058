/*
 * Signs in to the Mide service through the injected handler. It stores the result in the token
 * store under "AuthenticateToken" for TimeoutMemoryCacheInSeconds, the key
 * AuthenticationStrategyFactory gives the "Evo" client. A null result from the handler becomes
 * UnexpectedHttpResponseException, and nothing is stored.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using MidaZa.Domain.Exceptions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Strategies
{
    [ExcludeFromCodeCoverage]
    public class MideAuthenticationStrategy
        : IAuthenticationStrategy
    {
        private readonly IMideAuthenticateHandler _authenticateHandler;
        private readonly IAuthenticationTokenStore _authenticationTokenStore;
        public async Task<IDictionary<string, string>> AuthenticateAsync(HttpClientConfiguration config)
        {
            var result = await _authenticateHandler
                 .GetAuthenticationAsync(config);

            if (result == null)
                throw new UnexpectedHttpResponseException("Error on RefreshToken");

            // Storing here lets the delegating handler's next lookup find the data. With
            // HttpClientSettings' values it stays for 1700 seconds.
            _authenticationTokenStore.SetAuthenticateToken(result, config.TimeoutMemoryCacheInSeconds,
                "AuthenticateToken");

            return result;
        }

        public MideAuthenticationStrategy(IMideAuthenticateHandler authenticateHandler,
            IAuthenticationTokenStore authenticationTokenStore)
        {
            _authenticateHandler = authenticateHandler;
            _authenticationTokenStore = authenticationTokenStore;
        }
    }
}

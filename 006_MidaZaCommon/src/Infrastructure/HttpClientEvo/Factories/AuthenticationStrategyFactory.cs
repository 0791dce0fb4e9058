/*
 * Maps a client name to its authentication strategy and to the token-store key under which the
 * delegating handler looks up that client's token. "Evo" gives MideAuthenticationStrategy with
 * "AuthenticateToken". "Portal" gives PortalAuthenticationStrategy with "AuthorizationToken".
 */
using System;
using System.Diagnostics.CodeAnalysis;
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Strategies;
using Microsoft.Extensions.DependencyInjection;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Factories
{
    [ExcludeFromCodeCoverage]
    public class AuthenticationStrategyFactory
        : IAuthenticationStrategyFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public AuthenticationStrategyFactory(IServiceProvider serviceProvider) => _serviceProvider = serviceProvider;

        /// <summary>
        /// Each key must equal the one its strategy passes to SetAuthenticateToken. Otherwise the
        /// lookup in the delegating handler never finds the stored token and signs in on every
        /// send.
        /// </summary>
        public string GetCacheKey(string clientName)
        {
            return clientName switch
            {
                var t when t == "Evo" => "AuthenticateToken",
                var t when t == "Portal" => "AuthorizationToken",
                _ => throw new InvalidOperationException($"cache key not found.")
            };
        }

        /// <summary>
        /// Strategies are resolved from the container on each call, so their lifetime follows their
        /// registration. GetRequiredService throws if one is not registered, and an unknown name
        /// throws InvalidOperationException.
        /// </summary>
        public IAuthenticationStrategy GetStrategy(string clientName) => clientName switch
        {
            var t when t == "Evo" => _serviceProvider.GetRequiredService<MideAuthenticationStrategy>(),
            var t when t == "Portal" => _serviceProvider.GetRequiredService<PortalAuthenticationStrategy>(),
            _ => throw new InvalidOperationException(
                $"Authentication strategy for client '{clientName}' not found.")
        };
    }
}

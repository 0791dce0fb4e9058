/*
 * Maps a client name to the authenticate handler whose SetAuthenticationData the delegating
 * handler calls on outgoing requests. "Evo" selects the injected Mide handler and "Portal" selects
 * the portal handler.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Factories
{
    [ExcludeFromCodeCoverage]
    public class AuthenticateHandlerFactory : IAuthenticateHandlerFactory
    {
        private readonly IMideAuthenticateHandler _mideAuthenticateHandler;
        private readonly IPortalAuthenticateHandler _portalAuthenticateHandler;
        public AuthenticateHandlerFactory(IMideAuthenticateHandler mideAuthenticateHandler,
            IPortalAuthenticateHandler portalAuthenticateHandler)
        {
            _mideAuthenticateHandler = mideAuthenticateHandler;
            _portalAuthenticateHandler = portalAuthenticateHandler;
        }

        /// <summary>
        /// The match is exact and case-sensitive; any other name, null included, throws
        /// InvalidOperationException. Both handlers are injected once, so every call for a name
        /// returns the same instance.
        /// </summary>
        public IAuthenticateHandler CreateHandler(string handlerType) => handlerType switch
        {
            var t when t == "Evo" => _mideAuthenticateHandler,
            var t when t == "Portal" => _portalAuthenticateHandler,
            _ => throw new InvalidOperationException($"Authentication handler for client '{handlerType}' not found.")
        };
    }
}

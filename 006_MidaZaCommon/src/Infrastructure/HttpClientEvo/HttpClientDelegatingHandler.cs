/*
 * A base message handler that attaches authentication to outgoing requests for the client a
 * subclass names in ClientName. On each send it loads the configuration and picks the strategy,
 * cache key and authenticate handler for that name. It takes the cached token data, signs in
 * through the strategy if none is cached, and sets the data on the request. The send runs under
 * the injected retry policy, with a timeout from configuration linked to the caller's token. An
 * ExpiredTokenException clears the cache, signs in again, resets the request's data and rethrows
 * for the policy.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using MidaZa.Domain.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo
{
    [ExcludeFromCodeCoverage]
    public abstract class HttpClientDelegatingHandler
        : DelegatingHandler
    {
        private readonly IAuthenticateHandlerFactory _authenticateHandlerFactory;
        private readonly IAuthenticationStrategyFactory _authenticationStrategyFactory;
        private readonly IAuthenticationTokenStore _authenticationTokenStore;
        private readonly IHttpClientSettings _httpClientSettings;
        private readonly Polly.Retry.AsyncRetryPolicy _retryPolicies;
        /// <summary>
        /// A subclass constructor must set this to "Evo" or "Portal". For any other value, the
        /// factories throw InvalidOperationException when a request is sent.
        /// </summary>
        protected string ClientName { get; set; }
        protected HttpClientDelegatingHandler(IHttpClientSettings httpClientSettings,
              IAuthenticateHandlerFactory authenticateHandlerFactory,
              IAuthenticationTokenStore authenticationTokenStore,
              IAuthenticationStrategyFactory authenticationStrategyFactory,
              Polly.Retry.AsyncRetryPolicy retryPolicies)
        {
            _httpClientSettings = httpClientSettings;
            _authenticateHandlerFactory = authenticateHandlerFactory;
            _authenticationTokenStore = authenticationTokenStore;
            _authenticationStrategyFactory = authenticationStrategyFactory;
            _retryPolicies = retryPolicies;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {

            // Runs on every send, before the cache check, so each request rereads the runtime
            // config values through HttpClientSettings.
            HttpClientConfiguration configuration = await _httpClientSettings.GetConfigurationAsync();

            var authStrategy = _authenticationStrategyFactory.GetStrategy(ClientName);
            var key = _authenticationStrategyFactory.GetCacheKey(ClientName);

            var handler = _authenticateHandlerFactory.CreateHandler(ClientName);
            // Only a null result here leads to the sign-in below.
            var data = _authenticationTokenStore.GetAuthenticateToken<IDictionary<string, string>>(key);

            // The strategy signs in and also stores the result under this same key, so the next
            // send finds it cached. It throws UnexpectedHttpResponseException when sign-in yields
            // null.
            data ??= await authStrategy
                .AuthenticateAsync(configuration);


            handler.SetAuthenticationData(request, data);

            // Created outside the retry delegate, so the timeout spans every attempt together.
            // With the 30 s setting, all tries and the waits between them share one 30 s budget.
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(configuration.TimeoutHttpClientInSeconds));
            // Linking lets either the caller's cancellation or the timeout stop the send.
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);

            // Auth data is set before the retry loop and set again after a fresh sign-in, so
            // retried attempts carry the current token.
            return await _retryPolicies.ExecuteAsync(async () =>
            {
                try
                {
                    // The same request object is sent on each attempt, carrying whatever data was
                    // last set on it.
                    return await base.SendAsync(request, linkedCts.Token);
                }
                catch (ExpiredTokenException)
                {
                    // The stale token is removed before signing in, so if sign-in throws, nothing
                    // expired is left under the key.
                    _authenticationTokenStore.RemoveAuthenticateToken(key);
                    data = await authStrategy
                        .AuthenticateAsync(configuration);
                    handler.SetAuthenticationData(request, data);

                    // Rethrowing leaves the retry decision to the policy. If the policy does not
                    // retry this exception, the caller receives it.
                    throw;
                }
                catch (OperationCanceledException)
                {
                    // Any cancellation, whether from the timeout or the caller's token, is
                    // reported as a TimeoutException naming the request URI.
                    throw new TimeoutException($"Request timeout when connecting {request.RequestUri.OriginalString}");
                }
            });
        }
    }
}

/*
 * Signs in to the portal by posting the configured portal key as JSON to
 * ContaServico/Autenticacao/Login under the portal base address. It returns the token in a
 * one-entry dictionary keyed "AuthorizationToken". Any failure returns null instead of an
 * exception, whether a timeout, an error from EnsureAuthenticateIsValidAsync, a body without the
 * text Token, or bad JSON. PortalAuthenticationStrategy turns that null into an error.
 */
using MidaZa.Common.Infrastructure.HttpClientEvo.Interfaces;
using MidaZa.Common.Infrastructure.HttpClientEvo.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MidaZa.Common.Infrastructure.HttpClientEvo
{
    [ExcludeFromCodeCoverage]
    public class PortalAuthenticate
        : AuthenticateHandlerBase, IPortalAuthenticateHandler
    {
        private const string Token = "Token";
        public PortalAuthenticate(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
        {
        }

        public override async Task<IDictionary<string, string>> GetAuthenticationAsync(
            HttpClientConfiguration httpClientConfiguration)
        {
            IDictionary<string, string> data = null;
            // This token is passed only to PostAsync, so it does not cancel the body read in
            // EnsureAuthenticateIsValidAsync.
            var cancellationTokenSource =
                new CancellationTokenSource(TimeSpan.FromSeconds(httpClientConfiguration.TimeoutHttpClientInSeconds));
            // Plain string joining, so the base needs a trailing slash. A base ending in /api/
            // yields /api/ContaServico/Autenticacao/Login, while one ending in /api runs the
            // segments together.
            var uri = $"{httpClientConfiguration.PortalBaseAddress}{"ContaServico/Autenticacao/Login"}";
            try
            {
                // Uses the client registered under the name Authentication.
                using var httpClient = _httpClientFactory.CreateClient("Authentication");

                var stringContent = CreatePortalRequest(httpClientConfiguration);


                var response = await httpClient
                    .PostAsync(uri, stringContent, cancellationTokenSource.Token);

                var result = await EnsureAuthenticateIsValidAsync(response);


                // A substring test on the raw body before deserializing. A body without the text
                // Token is thrown as the exception message, then caught below and turned into
                // null.
                if (!result.Contains(Token))
                    throw new InvalidOperationException(result);

                // With default options the match is case-sensitive, so a JSON name cased
                // differently from Token leaves the value null.
                var portalAuthResponse = JsonSerializer.Deserialize<PortalAuthResponse>(result);
                var dictonary = new Dictionary<string, string>()
                {
                    {"AuthorizationToken", portalAuthResponse.Token}

                };
                data = dictonary;

            }
            catch
            {
                // Catches every exception, cancellation included, so callers get null with no
                // detail of the cause.
                return null;
            }
            finally
            {
                // Runs on every path, including the return from the catch.
                cancellationTokenSource.Dispose();
            }

            return data;
        }

        /// <summary>
        /// Serializes with default options, so the body holds Input wrapping Chave with the portal
        /// key as given, even if that key is empty.
        /// </summary>
        private static StringContent CreatePortalRequest(HttpClientConfiguration httpClientConfiguration)
        {
            var authenticateRequest = new PortalAuthenticateRequest
            {
                Input = new PortalInputRequest
                {
                    Chave = httpClientConfiguration.PortalKey
                }
            };

            var strContent = JsonSerializer.Serialize(authenticateRequest);
            var stringContent = new StringContent(strContent, Encoding.UTF8, "application/json");
            
            return stringContent;
        }
    }
}

/*
 * HTTP client that waits for the base class to renew authentication data, then derives a second
 * token from the renewed one and stores it under AzureToken.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Exceptions;

namespace MidaZa.Common.Infrastructure
{
    /// <summary>
    /// Classe da aplicação para realizar requisições HTTP
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class AzureHttpClient: MideHttpClient
    {        
        private const string AzureAuthorizationToken = "AzureToken";
        public AzureHttpClient(HttpClient httpClient, IMideHttpConfig mideHttpConfig) : base(httpClient, mideHttpConfig) {}

        protected override void AfterRenewAuthenticationData(IDictionary<string, string> authData)
        {
            if (authData != null && authData.ContainsKey(MIDeAuthorizationToken))
            {                
                var token = authData[MIDeAuthorizationToken];
                var crypto = Cryptography.DESWithDefaultKey();
                var decryptedToken = crypto.Decrypt(token);
                // Keeps the text before the last '|', so "a|b|c" becomes "a|b". With no '|',
                // LastIndexOf gives -1 and Substring throws. The result is re-encrypted with the
                // same helper. By the IDictionary contract, Add throws if AzureToken is already
                // present.
                var tokenSplitted = decryptedToken.Substring(0, decryptedToken.LastIndexOf("|"));
                authData.Add(AzureAuthorizationToken, crypto.Encrypt(tokenSplitted));
            }

        }
    }
}

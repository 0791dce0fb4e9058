/*
 * Authorizes requests using an encrypted, pipe-delimited token. It fetches the key from runtime
 * configuration, decrypts the header with the DES helper and splits the result on '|'. From the
 * fields it builds an AuthenticationToken, which the base class then checks.
 */
using Microsoft.AspNetCore.Hosting;
using MidaZa.Common.Infrastructure;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Authentication;
using System;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers.Authorization
{
    public class MideAuthorizationHandler : BaseAuthorizationHandler
    {
        private readonly IRuntimeAppConfig _configuration;

        protected override bool ValidateExpirationDate(DateTime expirationDate)
        {
            return expirationDate < DateTimeOffset.Now.ToOfficialBrasilStandardTime();
        }

        public MideAuthorizationHandler(
                IRuntimeAppConfig configuration,
                IScoppedLogger logger,
                ICache cache,
                IWebHostEnvironment env
            ) :
            base(logger, cache, env)
        {
            _configuration = configuration;
        }

        public override async Task<AuthenticationToken> ParseToAuthTokenAsync(string authHeaderValue)
        {
            var key = await _configuration.GetTokenMideKeyAsync();

            // Failures here surface in the base class's general catch as AsAuthTokenNotFound.
            // These include a key that does not decrypt the value, fewer than five fields, or a
            // date that does not parse in the culture from GetCultureInfo.
            var decrypted = Cryptography.DESWithKey(key).Decrypt(authHeaderValue);

            var dadosToken = decrypted.Split("|");

            var authToken = new AuthenticationToken
            {
                ExpirationDateTime = DateTime.Parse(dadosToken[3], DateTimeExtensions.GetCultureInfo()),
                SourceAddress = dadosToken[4],
                UserName = dadosToken[0]
            };

            return authToken;
        }
    }
}

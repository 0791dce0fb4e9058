/*
 * Authorizes requests carrying a signed JWT. ValidateToken checks the signature with a symmetric
 * key built from the configured key string. It also checks issuer, audience, token type, and a
 * lifetime measured against the current time in Brazil's official time zone, with no clock skew.
 * ParseToAuthTokenAsync turns a valid token into an AuthenticationToken from two claims.
 * ValidateExpirationDate repeats the expiry test used by the base flow.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Primitives;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using MidaZa.Domain.Exceptions;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Authentication;
using System;
using System.Text;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers.Authorization
{
    public class JwtAuthorizationHandler : BaseAuthorizationHandler
    {
        private readonly AuthenticationConfig _authenticationConfig;

        private TokenValidationResult ValidateToken(string authTokenValue)
        {
            JsonWebTokenHandler tokenHandler = new();

            // In the custom lifetime validator, notBefore and expires are nullable, so a token
            // missing either one fails validation; comparisons involving null are always false in
            // C#.
            var result = tokenHandler.ValidateToken(authTokenValue, new TokenValidationParameters
            {
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_authenticationConfig.Key)),
                ValidAudience = _authenticationConfig.Audience,
                ValidIssuer = _authenticationConfig.Issuer,
                ValidateIssuerSigningKey = true,
                LifetimeValidator = (notBefore, expires, securityToken, validationParameters) => notBefore <= DateTimeOffset.Now.ToOfficialBrasilStandardTime().DateTime && expires >= DateTimeOffset.Now.ToOfficialBrasilStandardTime().DateTime,
                ValidateLifetime = true,
                ValidTypes = new[] { "JWT", "JWS" },
                RequireSignedTokens = true,
                ClockSkew = TimeSpan.Zero
            });

            return result;
        }

        /// <summary>
        /// Returns true, meaning expired, when the expiry is before the current Brazil time.
        /// </summary>
        protected override bool ValidateExpirationDate(DateTime expirationDate)
        {
            return expirationDate < DateTimeOffset.Now.ToOfficialBrasilStandardTime().DateTime;
        }

        public JwtAuthorizationHandler(
                IScoppedLogger logger,
                ICache cache,
                IHostEnvironment env,
                AuthenticationConfig authenticationConfig
            ) :
            base(logger, cache, env)
        {
            _authenticationConfig = authenticationConfig;
        }

        /// <summary>
        /// An invalid result becomes a TokenValidationException, which the base class reports as
        /// AsAuthTokenInvalid with this message.
        /// </summary>
        public override Task<AuthenticationToken> ParseToAuthTokenAsync(string authHeaderValue)
        {
            var validateTokenResult = ValidateToken(authHeaderValue);

            if (validateTokenResult.IsValid is false)
            {
                throw new TokenValidationException($"Token Inválido! Inner Exception -{validateTokenResult.Exception.Message}");
            }

            // A missing DispositivoIp or UsuarioMideNome claim, or a non-string value, throws
            // here, and the base class reports it as AsAuthTokenNotFound.
            var authToken = new AuthenticationToken
            {
                ExpirationDateTime = validateTokenResult.SecurityToken.ValidTo,
                SourceAddress = (string)validateTokenResult.Claims["DispositivoIp"],
                UserName = (string)validateTokenResult.Claims["UsuarioMideNome"]
            };

            return Task.FromResult(authToken);
        }
    }
}

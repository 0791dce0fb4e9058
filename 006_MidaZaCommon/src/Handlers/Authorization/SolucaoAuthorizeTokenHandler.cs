/*
 * Authorizes requests by reading claims from a JWT. AuthorizeAsync strips a "Bearer " prefix,
 * parses the token with JwtSecurityTokenHandler and rejects it if the exp claim has passed. It
 * then rejects the token if its role differs from the required one or, when asked, its cnpj claim
 * differs from the given CNPJ. Errors are logged and reported as a missing token. The local
 * environment always succeeds.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Primitives;
using Microsoft.IdentityModel.Tokens;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers.Authorization
{
    public class SolucaoAuthorizeTokenHandler
    {
        private readonly IHostEnvironment _hostEnvironment;
        private readonly IScoppedLogger _logger;

        /// <summary>
        /// First throws when the claim is absent, and AuthorizeAsync turns that into
        /// AsAuthTokenNotFound.
        /// </summary>
        private static string GetClaim(JwtSecurityToken jwtSecurityToken, string claimType)
        {
            return jwtSecurityToken.Claims.First(claim => claim.Type == claimType).Value;
        }

        private static bool IsCnpjInvalid(JwtSecurityToken jwtSecurityToken, string cnpj, bool validateCnpj)
        {
            if (!validateCnpj)
            {
                return false;
            }

            var cnpjToken = GetClaim(jwtSecurityToken, "cnpj");

            return cnpj != cnpjToken;
        }

        /// <summary>
        /// exp is in Unix seconds. Both sides are converted to Brazil time, so the comparison is
        /// between the same instants. Example: an exp ten seconds in the past is expired.
        /// </summary>
        private static bool IsDateExpired(JwtSecurityToken jwtSecurityToken)
        {
            var exp = GetClaim(jwtSecurityToken, "exp");

            long expTimestamp = long.Parse(exp);

            var expDate = DateTimeOffset.FromUnixTimeSeconds(expTimestamp).ToOfficialBrasilStandardTime();

            return expDate < DateTimeOffset.Now.ToOfficialBrasilStandardTime();
        }

        /// <summary>
        /// The role claim is read before the required role is checked, so a token with no role
        /// claim fails even when no role is required. A null or empty roleAuthorized accepts any
        /// role.
        /// </summary>
        private static bool IsRoleInvalid(JwtSecurityToken jwtSecurityToken, string? roleAuthorized)
        {
            var role = GetClaim(jwtSecurityToken, "role");

            return !string.IsNullOrEmpty(roleAuthorized) && role != roleAuthorized;
        }

        public SolucaoAuthorizeTokenHandler(
                IHostEnvironment hostEnvironment,
                IScoppedLogger logger
            )
        {
            _hostEnvironment = hostEnvironment;
            _logger = logger;
        }

        public async Task<AuthorizationResponse> AuthorizeAsync(StringValues authTokenValue, string cnpj, string? roleAuthorized, bool validateCnpj = false)
        {
            if (_hostEnvironment.IsLocal())
            {
                return await Task.FromResult(AuthorizationResponse.AsSuccess());
            }

            try
            {
                if (string.IsNullOrEmpty(authTokenValue))
                {
                    return AuthorizationResponse.AsAuthTokenNotFound();
                }

                // The literal "Bearer " prefix is 7 characters, so Substring(7) leaves only the
                // token.
                if (authTokenValue.ToString().StartsWith("Bearer "))
                {
                    authTokenValue = authTokenValue.ToString().Substring(7);
                }

                JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();

                JwtSecurityToken jwtSecurityToken = handler.ReadJwtToken(authTokenValue);

                if (IsDateExpired(jwtSecurityToken))
                {
                    return AuthorizationResponse.AsAuthTokenWithExpiredDate();
                }

                // Because of short-circuit evaluation, the CNPJ claim is read only when the role
                // passes. The CNPJ comparison is an exact string match.
                if (IsRoleInvalid(jwtSecurityToken, roleAuthorized) || IsCnpjInvalid(jwtSecurityToken, cnpj, validateCnpj))
                {
                    return AuthorizationResponse.AsPermissionToAccessDenied();
                }

                return await Task.FromResult(AuthorizationResponse.AsSuccess());
            }
            catch (Exception ex)
            {
                // Malformed tokens and missing claims are reported as AsAuthTokenNotFound, not as
                // AsAuthTokenInvalid.
                _logger.LogError(ex);
                return AuthorizationResponse.AsAuthTokenNotFound();
            }
        }
    }
}

/*
 * Decides whether a request may proceed. AuthorizeAsync runs these steps in order: check the
 * headers, let the subclass parse the token, let the subclass judge expiry, then check the user's
 * economic groups against the issuer's group for the CNPJ, using the cache. Each step that fails
 * returns its own AuthorizationResponse. Exceptions never escape: token validation errors become
 * AsAuthTokenInvalid, and any other error becomes AsAuthTokenNotFound. In a local environment
 * every call succeeds without checks.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Primitives;
using MidaZa.Domain.Exceptions;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Authentication;
using MidaZa.Domain.Models.Config;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MidaZa.Common.Handlers.Authorization
{
    public abstract class BaseAuthorizationHandler : IAuthorizationHandler
    {
        private readonly ICache _cache;
        private readonly IHostEnvironment _env;
        private readonly IScoppedLogger _logger;

        protected BaseAuthorizationHandler(IScoppedLogger logger, ICache cache, IHostEnvironment env)
        {
            _logger = logger;
            _cache = cache;
            _env = env;
        }

        protected abstract bool ValidateExpirationDate(DateTime expirationDate);

        /// <summary>
        /// A null or empty GrupoEcon array counts as no group defined, and then the array is
        /// returned as null.
        /// </summary>
        private static (bool hasGrupoEconomico, GrupoEcon[] grupoEcon) UserHasDefinedGrupoEconomico(UsuarioCacheValue usuario)
        {
            if (usuario.GrupoEcon is null ||
                usuario.GrupoEcon.Any() is false)
            {
                return (false, null);
            }

            return (true, usuario.GrupoEcon);
        }

        /// <summary>
        /// A blank caller address throws; AuthorizeAsync's general catch turns that into
        /// AsAuthTokenNotFound, the same result as a blank token.
        /// </summary>
        private static bool ValidateHeaders(StringValues authTokenValue, string callerSourceAddress)
        {
            if (string.IsNullOrWhiteSpace(callerSourceAddress))
            {
                throw new ArgumentNullException(nameof(callerSourceAddress));
            }

            if (string.IsNullOrWhiteSpace(authTokenValue))
            {
                return false;
            }

            return true;
        }

        public async Task<AuthorizationResponse> AuthorizeAsync(StringValues authTokenValue, string callerSourceAddress, string cnpj)
        {
            // The local-environment shortcut skips every check, including the token and CNPJ
            // checks.
            if (_env.IsLocal())
            {
                return await Task.FromResult(AuthorizationResponse.AsSuccess());
            }

            try
            {
                var headersIsOk = ValidateHeaders(authTokenValue, callerSourceAddress);

                if (headersIsOk is not true)
                {
                    return AuthorizationResponse.AsAuthTokenNotFound();
                }

                var authToken = await ParseToAuthTokenAsync(authTokenValue);

                // The subclass returns true when the token is expired, so true here means reject.
                var tokenIsExpired = ValidateExpirationDate(authToken.ExpirationDateTime);

                if (tokenIsExpired is true)
                {
                    return AuthorizationResponse.AsAuthTokenWithExpiredDate();
                }

                // The user name comes from the parsed token, so the cache lookup depends on what
                // the subclass extracted.
                var isAccessDenied = await IsAccessDeniedAsync(cnpj, authToken.UserName);

                if (isAccessDenied is true)
                {
                    return await Task.FromResult(AuthorizationResponse.AsPermissionToAccessDenied());
                }

                return await Task.FromResult(AuthorizationResponse.AsSuccess());
            }
            catch (TokenValidationException ex)
            {
                // Subclasses throw TokenValidationException for rejected tokens, and its message
                // is passed back to the caller in the response.
                _logger.LogError(ex);
                return AuthorizationResponse.AsAuthTokenInvalid(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a parsing error or a cache exception, is logged and
                // reported as a missing token, not as a server error.
                _logger.LogError(ex);
                return AuthorizationResponse.AsAuthTokenNotFound();
            }
        }

        /// <summary>
        /// If the issuer's data or its group id is absent, the user is allowed. Example: if the
        /// user's groups are Ids 3 and 7 and the issuer's IdGrpEcon is 7, the user is permitted; if
        /// it is 5, permission is refused.
        /// </summary>
        private async Task<bool> ChecksIfTheUsuarioHasPermissionInCnpj(string cnpj, GrupoEcon[] idGrpEconUsuario)
        {
            var data_emissor = await _cache.GetDataEmissorAsync(cnpj);

            var idGrpEconEmissor = data_emissor?.GrupoEconomico?.IdGrpEcon;

            if (idGrpEconEmissor is null)
            {
                return true;
            }

            var hasPermission = idGrpEconUsuario.Any(x => x.Id == idGrpEconEmissor.Value);

            return hasPermission;
        }

        private async Task<(bool notFoundUsuario, UsuarioCacheValue usuarioCache)> CheckUserExistenceInCache(string userName)
        {
            var usuario = await _cache.GetUsuarioAsync(userName);

            if (usuario is null)
            {
                return (true, null);
            }

            return (false, usuario);
        }

        /// <summary>
        /// Decision order: a blank CNPJ means allowed, a user missing from the cache means denied,
        /// a user with no groups means allowed, and otherwise access depends on whether the
        /// issuer's group matches.
        /// </summary>
        private async Task<bool> IsAccessDeniedAsync(string cnpj, string userName)
        {
            if (string.IsNullOrWhiteSpace(cnpj))
            {
                return false;
            }

            var (notFoundUsuario, usuarioCache) = await CheckUserExistenceInCache(userName);

            if (notFoundUsuario)
            {
                return true;
            }

            var (hasGrupoEconomico, idGrpEconUsuario) = UserHasDefinedGrupoEconomico(usuarioCache);

            if (hasGrupoEconomico is false)
            {
                return false;
            }

            var hasPermission = await ChecksIfTheUsuarioHasPermissionInCnpj(cnpj, idGrpEconUsuario);

            if (hasPermission is true)
            {
                return false;
            }

            return true;
        }

        public abstract Task<AuthenticationToken> ParseToAuthTokenAsync(string authHeaderValue);
    }
}

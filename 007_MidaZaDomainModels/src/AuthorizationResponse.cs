/*
 * Builds immutable results of an authorization check. Each failure factory wraps a RetornoPadrao
 * holding a status code and a message in Data and sets HasFailure to true, while AsSuccess leaves
 * Data null. The constructor is private, so callers get values only through these factories or
 * through default. Because this is a struct, default gives Data null and HasFailure false, which
 * is the same as AsSuccess.
 */
using MidaZa.Domain.Models;

namespace MidaZa.Domain.Models
{
    public struct AuthorizationResponse
    {
        private AuthorizationResponse(object data, bool failure)
        {
            Data = data;
            HasFailure = failure;
        }

        /// <summary>
        /// Typed as object, so a caller reading a failure must cast it back to RetornoPadrao; on
        /// success it is null.
        /// </summary>
        public object Data { get; private set; }

        public bool HasFailure { get; private set; }

        public static AuthorizationResponse AsAuthTokenInvalid(string message)
        {
            var errorData = new RetornoPadrao
            {
                cStat = "M0052",
                xMotivo = message
            };

            return new AuthorizationResponse(errorData, true);
        }

        /// <summary>
        /// These message texts repeat CommonConsts.CodeResult values inline rather than referencing
        /// them, so a change to one text must be copied to the other.
        /// </summary>
        public static AuthorizationResponse AsAuthTokenNotFound()
        {
            var errorData = new RetornoPadrao
            {
                cStat = "M0052",
                xMotivo = "ERRAUT003 - Token de autorização não encontrado !"
            };

            return new AuthorizationResponse(errorData, true);
        }

        public static AuthorizationResponse AsAuthTokenWithExpiredDate()
        {
            var errorData = new RetornoPadrao
            {
                cStat = "M0052",
                xMotivo = "ERRAUT004 - Token de autorização expirado - Tempo esgotado!"
            };

            return new AuthorizationResponse(errorData, true);
        }

        /// <summary>
        /// Appends both arguments to the fixed text, giving "... IP diferente! - Source: {sourceIp}
        /// - Target: {targetIp}"; a null argument interpolates as nothing.
        /// </summary>
        public static AuthorizationResponse AsAuthTokenWithInvalidIP(string sourceIp, string targetIp)
        {
            var errorData = new RetornoPadrao
            {
                cStat = "M0052",
                xMotivo = $"ERRAUT004 - Token de autorização expirado - IP diferente! - Source: {sourceIp} - Target: {targetIp}"
            };

            return new AuthorizationResponse(errorData, true);
        }

        public static AuthorizationResponse AsCnpjPermissionDenied()
        {
            var errorData = new RetornoPadrao
            {
                cStat = "M0003",
                xMotivo = "Sem acesso ao CNPJ informado."
            };

            return new AuthorizationResponse(errorData, true);
        }

        public static AuthorizationResponse AsPermissionToAccessDenied()
        {
            var errorData = new RetornoPadrao
            {
                cStat = "M0001",
                xMotivo = "O CNPJ não está cadastrado para emissão."
            };

            return new AuthorizationResponse(errorData, true);
        }

        public static AuthorizationResponse AsSuccess()
        {
            return new AuthorizationResponse(null, false);
        }
    }
}

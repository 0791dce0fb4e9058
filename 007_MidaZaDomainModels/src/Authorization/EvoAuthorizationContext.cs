/*
 * Bundles a DadosNFCe request, a RetornoPadrao result and an error string into one read-only
 * object.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Authorization
{
    [ExcludeFromCodeCoverage]
    public class EvoAuthorizationContext
    {
        /// <summary>
        /// The constructor is the only place the three values are set, since the properties are
        /// get-only. Nulls are stored as given, with no checks.
        /// </summary>
        public EvoAuthorizationContext(DadosNFCe request,
           RetornoPadrao result, string error)
        {
            Request = request;
            Result = result;
            Error = error;
        }

        public string Error { get; }

        public DadosNFCe Request { get; }

        public RetornoPadrao Result { get; }
    }
}

/*
 * Carries the result of a client check: an HTTP status code, ids, a situation code, a flag and a
 * message. All are settable, with no logic.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.CheckClient
{
    [ExcludeFromCodeCoverage]
    public class CheckClientResponse
    {
        public int HttpStatusCode { get; set; }

        public int Id { get; set; }

        public int IdProduto { get; set; }

        public bool IndicaContingenciaDesativada { get; set; }

        public int LxSituacaoServico { get; set; }

        public string Mensagem { get; set; }
    }
}

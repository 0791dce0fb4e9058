/*
 * Child of NotaBase holding payment and reference ids, an optional queue id and an integer fiscal
 * response.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaConciliaIntegrador : EntityIdentity
    {
        /// <summary>
        /// Declared internal, so only code in this assembly can get or set IdNota.
        /// </summary>
        internal int IdNota { get; set; }
        public int? IdFila { get; set; }
        public int IdPagamento { get; set; }
        public int IdReferencia { get; set; }
        public int RespostaFiscal { get; set; }
    }
}

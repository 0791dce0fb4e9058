/*
 * Groups the reply into queue and payment ids, result codes and message, and card details such as
 * Bin, holder, institution and last four digits. It also holds the parameter and response values,
 * all as text except the two ids.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Reply of the fiscal integrator (Integrador) read from its output file.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RetornoIntegrador
    {
        public string Bin { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string CodigoPagamento { get; set; }
        public string CodigoResposta { get; set; }
        public string DataExpiracao { get; set; }
        public string DonoCartao { get; set; }
        /// <summary>
        /// IdFila and IdPagamento are plain ints, so an absent value reads 0.
        /// </summary>
        public int IdFila { get; set; }
        public int IdPagamento { get; set; }
        public string InstituicaoFinanceira { get; set; }
        public string Mensagem { get; set; }
        public string Retorno { get; set; }
        public string StatusPagamento { get; set; }
        public string Tipo { get; set; }
        public string UltimosQuatroDigitos { get; set; }
        public string ValorParametro { get; set; }
        public string ValorReposta { get; set; }
    }
}

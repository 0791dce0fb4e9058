/*
 * Payment status report tied to a queue id and a client reference. It carries card data (bin, last
 * four digits, holder, expiry, issuer), authorization and payment codes, installments, type and
 * amount. IdFila is long and ValorPagamento is a double, while DataExpiracao and Parcelas are kept
 * as text.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    public class EnviarStatusPagamentoEntity
    {
        public string Bin { get; set; }
        public string ChaveAcessoValidador { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string CodigoPagamento { get; set; }
        public string DataExpiracao { get; set; }
        public string DonoCartao { get; set; }
        public string Identificador { get; set; }
        public long IdFila { get; set; }
        public int IdReferenciaClient { get; set; }
        public string InstituicaoFinanceira { get; set; }
        public string Parcelas { get; set; }
        public string Tipo { get; set; }
        public string UltimosQuatroDigitos { get; set; }
        public double ValorPagamento { get; set; }
    }
}

/*
 * Data holder linking a note access key to queue, payment and reference ids and an integer
 * fiscal-response code.
 */
namespace Client.Common.External.Model
{
    public class MidConcilicacaoIntegrador
    {
        public string ChaveAcessoNota { get; set; }

        public int IdFila { get; set; }
        public int IdPagamento { get; set; }
        public int IdReferencia { get; set; }

        public int RetornoRespostaFiscal { get; set; }
    }
}

/*
 * Card payment details: acquirer, brand, NSU, approval number, CNPJ, validator key and an int
 * client reference, which is 0 when unset.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    public class DadosPagamentoCartaoEntity
    {
        public string Adquirente { get; set; }
        public string Bandeira { get; set; }
        public string ChaveAcessoValidador { get; set; }
        public string CNPJ { get; set; }
        public int IdReferenciaClient { get; set; }
        public string NSU { get; set; }
        public string NumerodeAprovacao { get; set; }
    }
}

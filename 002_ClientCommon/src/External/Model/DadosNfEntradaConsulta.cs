/*
 * Property bag of filter values: cnpjEmissor, cnpjFilial, numeroNf and serieNf, date bounds as
 * strings and an optional byte lxStatusHubFiscal.
 */
namespace Client.Common.External.Model
{
    public class DadosNfEntradaConsulta
    {
        public string cnpjEmissor { get; set; }
        public string cnpjFilial { get; set; }
        public byte? lxStatusHubFiscal { get; set; }
        public string nfEmissaoAte { get; set; }
        public string nfEmissaoDe { get; set; }
        public long numeroNf { get; set; }
        public string serieNf { get; set; }
    }
}

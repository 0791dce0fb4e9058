/*
 * Property bag with cnpjEmissor and cnpjFilial strings, long idNota and numeroNf, serieNf, a
 * mensagem and an int statusHubFiscal.
 */
namespace Client.Common.External.Model
{
    public class DadosNfEntradaStatusHubFiscal
    {
        public string cnpjEmissor { get; set; }
        public string cnpjFilial { get; set; }
        public long idNota { get; set; }
        public string mensagem { get; set; }
        public long numeroNf { get; set; }
        public string serieNf { get; set; }
        public int statusHubFiscal { get; set; }
    }
}

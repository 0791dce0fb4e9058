/*
 * Row describing an inbound note: issuer and branch CNPJ, id, number, series, two status codes,
 * the issue date as text, and the received XML.
 */
namespace Client.Common.External.Model
{
    public class ListaNfEntradaRetorno
    {
        public string cnpjEmissor { get; set; }

        public string cnpjFilial { get; set; }

        public long idNota { get; set; }

        public byte lxStatusHubFiscal { get; set; }

        public int lxStatusNota { get; set; }

        public string nfEmissao { get; set; }

        public long numeroNf { get; set; }

        public string serieNf { get; set; }

        public string xmlRecebido { get; set; }
    }
}

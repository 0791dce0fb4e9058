/*
 * Builds SOAP 1.2 envelopes for NFC-e web service calls by filling one text template. The
 * constructor stores the UF code, data version and batch XML. Each of the four Get methods
 * substitutes the same values and differs only in the namespace URL placed on nfeCabecMsg and
 * nfeDadosMsg.
 */
namespace Client.Common.Models.IntegradorFiscal
{
    public class CommunicationWebServiceSEFAZ
    {
        const string _soapFormatCommunication = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><soap12:Envelope xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><soap12:Header><nfeCabecMsg xmlns=\"@urlCabecalho\"><cUF>@cUF</cUF><versaoDados>@versaoDados</versaoDados></nfeCabecMsg></soap12:Header><soap12:Body><nfeDadosMsg xmlns=\"@urlCabecalho\">@dadosLote</nfeDadosMsg></soap12:Body></soap12:Envelope>";        
        const string _urlCabecalhoAutorizacao = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeAutorizacao";
        const string _urlCabecalhoConsulta = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2";
        const string _urlCabecalhoEvento = "http://www.portalfiscal.inf.br/nfe/wsdl/RecepcaoEvento";
        const string _urlCabecalhoInutilizacao = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeInutilizacao2";

        public CommunicationWebServiceSEFAZ(string codigoUF, string versaoDados, string xmlLote)
        {
            CodigoUF = codigoUF;
            VersaoDados = versaoDados;
            XmlLote = xmlLote;
        }
        protected string CodigoUF { get; set; }
        protected string VersaoDados { get; set; }
        protected string XmlLote { get; set; }

        public string GetNFCeAutorizacaoCommunication()
        {
            // @dadosLote is replaced last, so placeholder-like text inside XmlLote is left
            // untouched. Moving it earlier would let the later Replace calls rewrite the batch
            // content. A null value removes its placeholder, because string.Replace treats a null
            // replacement as empty.
            return _soapFormatCommunication
                .Replace("@urlCabecalho", _urlCabecalhoAutorizacao)
                .Replace("@cUF", CodigoUF)
                .Replace("@versaoDados", VersaoDados)
                .Replace("@dadosLote", XmlLote);
        }
        public string GetNFCeConsultaCommunication()
        {
            return _soapFormatCommunication
               .Replace("@urlCabecalho", _urlCabecalhoConsulta)
               .Replace("@cUF", CodigoUF)
               .Replace("@versaoDados", VersaoDados)
               .Replace("@dadosLote", XmlLote);
        }

        public string GetNFCeEventoCommunication()
        {
            return _soapFormatCommunication
               .Replace("@urlCabecalho", _urlCabecalhoEvento)
               .Replace("@cUF", CodigoUF)
               .Replace("@versaoDados", VersaoDados)
               .Replace("@dadosLote", XmlLote);
        }

        
        public string GetNFCeInutilizacaoCommunication()
        {
            return _soapFormatCommunication
               .Replace("@urlCabecalho", _urlCabecalhoInutilizacao)
               .Replace("@cUF", CodigoUF)
               .Replace("@versaoDados", VersaoDados)
               .Replace("@dadosLote", XmlLote);
        }
    }
}

/*
 * Relative routes the client joins to a service base address, grouped by authentication, CF-e,
 * NFC-e, MID data, certificate and signature downloads, and NF-e submission. None of them begins
 * with a slash.
 */
namespace Client.Common.Models
{
    public static class ConstsApi
    {
        public const string ApiAuthentication = "auth/authentication";

        /// <summary>
        /// The CF-e routes use NFCe/ and Sat/ prefixes, without api/.
        /// </summary>
        public const string ApiAutorizacaoCfe = "NFCe/Autoriza";
        public const string ApiCancelamentoCfe = "NFCe/Cancela";
        public const string ApiConsultarCfeRede = "Sat/Consultar";

        public const string ApiAutorizacaoNfce = "api/NFCWebApi/EnviaNFCeJsonCompactado";
        public const string ApiCancelamentoNfce = "api/NFCWebApi/CancelaNFCe";
        public const string ApiInutilizacaoNfce = "api/NFCWebApi/InutilizaNFCe";
        public const string ApiAutorizacaoXmlNfce = "api/NFCWebApi/EnviaNFCeXmlCompactado";
        public const string ApiConsultaNfce = "api/NFCWebApi/ConsultaNFCe";

        public const string ApiGetMid = "api/MIDWebApi/GetMid";
        public const string ApiGetDadosEmissor = "api/MIDWebApi/GetDadosEmissor";
        public const string ApiGetUltimaNota = "api/MIDWebApi/GetUltimaNota";
        public const string ApiAutorizacaoNfe = "api/NFWebApi/EnviaNFeJsonCompactado";

        /// <summary>
        /// This route already carries a query string, so any further parameter must be appended
        /// with &amp; rather than ?.
        /// </summary>
        public const string ApiDownloadCertificado = "certificadomanager/download?api-version=2";
        public const string ApiGetAssinaturaSat = "api/CFeSATWebApi/GetAssinaturaSat";
        public const string ApiPublicKey = "services/GetPublicKey";
        public const string ApiGeraDanfe = "api/MIDWebApi/GerarDanfe";


        /// <summary>
        /// Unlike the api/ routes, this is a service path ending in a JSON operation name.
        /// </summary>
        public const string UrlOldAuthentication = "Beltaro-TCS0101-BO-TcsAutorizacao-TcsAutorizacaoDomainService.svc/json/AuthenticateJson";


        public const string ApiTesteFimAFim = "Sat/TesteFimAFim";

        public const string ApiConsultaCfe = "api/NFCWebApi/ConsultaCFe";
    }

}

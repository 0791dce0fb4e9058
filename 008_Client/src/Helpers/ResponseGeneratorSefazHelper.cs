using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using System.Xml.Linq;

namespace Client.Helpers
{
    public static class ResponseGeneratorSefazHelper
    {
        /// <summary>
        /// Builds a protNFe status reply from a RetornoPadrao; values are interpolated unescaped,
        /// so characters like '&lt;' or '&amp;' in xMotivo would make the parse fail.
        /// </summary>
        public static XDocument GetSpecificStatusXmlResponse(RetornoPadrao RetornoPadrao, string schemaVersion, string clientVersion)
        {

            XDocument retorno;

            // Single quotes around attributes keep the interpolated string free of escaped double
            // quotes.
            var xmlRetorno = $@"
		    <protNFe versao='{schemaVersion}' xmlns='{CommonConsts.NameSpaceSchemaNFCe}'>
                <infProt><verAplic>NFCe {clientVersion}</verAplic>
                    <chNFe>{RetornoPadrao.chNFe}</chNFe >
                    <dhRecbto>{RetornoPadrao.dhRetorno}</dhRecbto>
                    <cStat>{RetornoPadrao.cStat}</cStat>
                    <xMotivo>{RetornoPadrao.xMotivo}</xMotivo>
                </infProt>
            </protNFe>";
            retorno = XDocumentHelper.Parse(xmlRetorno);
            return retorno;
        }
    }
}

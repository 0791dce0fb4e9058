using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using System.Security;
using System.Xml.Linq;

namespace Client.Helpers
{
    public static class ResponseGeneratorSefazHelper
    {
        /// <summary>
        /// Builds a protNFe status reply from a RetornoPadrao; values are XML-escaped before
        /// interpolation, so characters like '&lt;' or '&amp;' in xMotivo are kept as text.
        /// </summary>
        public static XDocument GetSpecificStatusXmlResponse(RetornoPadrao RetornoPadrao, string schemaVersion, string clientVersion)
        {

            XDocument retorno;

            // Single quotes around attributes keep the interpolated string free of escaped double
            // quotes.
            var xmlRetorno = $@"
		    <protNFe versao='{SecurityElement.Escape(schemaVersion)}' xmlns='{CommonConsts.NameSpaceSchemaNFCe}'>
                <infProt><verAplic>NFCe {SecurityElement.Escape(clientVersion)}</verAplic>
                    <chNFe>{SecurityElement.Escape(RetornoPadrao.chNFe)}</chNFe >
                    <dhRecbto>{SecurityElement.Escape(RetornoPadrao.dhRetorno)}</dhRecbto>
                    <cStat>{SecurityElement.Escape(RetornoPadrao.cStat)}</cStat>
                    <xMotivo>{SecurityElement.Escape(RetornoPadrao.xMotivo)}</xMotivo>
                </infProt>
            </protNFe>";
            retorno = XDocumentHelper.Parse(xmlRetorno);
            return retorno;
        }
    }
}

using MidaZa.Domain.Helpers;
using MidaZa.Domain.Models;
using System;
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
		    <protNFe versao='{Esc(schemaVersion)}' xmlns='{CommonConsts.NameSpaceSchemaNFCe}'>
                <infProt><verAplic>NFCe {Esc(clientVersion)}</verAplic>
                    <chNFe>{Esc(RetornoPadrao.chNFe)}</chNFe >
                    <dhRecbto>{Esc(RetornoPadrao.dhRetorno)}</dhRecbto>
                    <cStat>{Esc(RetornoPadrao.cStat)}</cStat>
                    <xMotivo>{Esc(RetornoPadrao.xMotivo)}</xMotivo>
                </infProt>
            </protNFe>";
            retorno = XDocumentHelper.Parse(xmlRetorno);
            return retorno;
        }

        private static string Esc(object value)
        {
            return SecurityElement.Escape(Convert.ToString(value)) ?? string.Empty;
        }
    }
}

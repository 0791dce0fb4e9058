/*
 * Builds the distribution XML for authorized or denied notes: an nfeProc root in the NFC-e
 * namespace that copies the lote's versao attribute, then its NFe element, then the protNFe
 * element from the SEFAZ response when one is found. The response comes from the context, or is
 * parsed from the note's stored response text when the context has none.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Xml.Linq;

namespace XmlFactory.Handlers.XmlDistribuicaoBuilder
{
    [StatusNotaStrategyId(StatusNota.eAutorizado)]
    [StatusNotaStrategyId(StatusNota.eDenegado)]
    public class AutorizacaoXmlDistribuicaoBuilder : XmlDistribuicaoBuilderBase
    {
        /// <summary>
        /// Uses the parsed response already on the context; only when that is null does it parse
        /// Nota.XmlRespostaSefaz, returning whatever TryParse writes to the out variable.
        /// </summary>
        static XDocument GetXmlSefazResponse(IXmlDistribuicaoBuilderContext context)
        {
            var xmlSefazResponse = context.XmlSefazResponse;

            if (xmlSefazResponse == null)
            {
                XDocumentHelper.TryParse(context.Nota?.XmlRespostaSefaz, out xmlSefazResponse);
            }

            return xmlSefazResponse;
        }

        public override string BuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context)
        {
            var xmlLote = GetXmlLote(context);
            var xmlSefazResponse = GetXmlSefazResponse(context);

            string versionInfo = xmlLote.GetFirstAttributeByName("versao").Value;

            XElement xmlDistribuicao = new XElement(CommonConsts.NameSpaceSchemaNFCe + "nfeProc",
                                                                           new XAttribute("versao", versionInfo)
                                                                          );

            xmlDistribuicao.Add(xmlLote.GetFirstElementByName("NFe"));

            // With no response or no protNFe in it, nfeProc ends up holding only the versao
            // attribute and NFe.
            XElement protNFe = xmlSefazResponse?.GetFirstElementByName("protNFe");

            if (protNFe != null)
            {
                // Declares the NFC-e namespace as the default on protNFe before it is appended
                // under nfeProc.
                protNFe.SetAttributeValue("xmlns", CommonConsts.NameSpaceSchemaNFCe);

                xmlDistribuicao.Add(protNFe);
            }

            return xmlDistribuicao.ToString(SaveOptions.DisableFormatting);
        }
    }
}

/*
 * Shared flow for the cancellation statuses. If the note already has a stored distribution XML,
 * that XML is parsed and the subclass hook appends to its root. Otherwise a new nfeProc is rebuilt
 * from the stored lote and SEFAZ response and then passed to the same hook. Each subclass decides
 * through AddSefazResponseCancelamentoToXmlDistribuicao what, if anything, is added, and both
 * paths return the XML as a single unformatted string.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Xml.Linq;

namespace XmlFactory.Handlers.XmlDistribuicaoBuilder
{
    public abstract class CancelamentoXmlDistribuicaoBaseBuilder : XmlDistribuicaoBuilderBase
    {
        protected abstract void AddSefazResponseCancelamentoToXmlDistribuicao(IXmlDistribuicaoBuilderContext context, XElement root);

        /// <summary>
        /// Keeps the stored XML as it is and lets the hook append to its root element.
        /// </summary>
        string BuildXmlDistribuicaoFromMideRepository(IXmlDistribuicaoBuilderContext context)
        {
            var xDocumentXmlDistribuicao = XDocumentHelper.Parse(context.Nota.XmlDistribuicao);

            AddSefazResponseCancelamentoToXmlDistribuicao(context, xDocumentXmlDistribuicao.Root);

            return xDocumentXmlDistribuicao.ToString(SaveOptions.DisableFormatting);
        }

        string BuildXmlDistribuicaoFromNotaRepository(IXmlDistribuicaoBuilderContext context)
        {
            XElement xmlDistribuicao = new XElement(CommonConsts.NameSpaceSchemaNFCe + "nfeProc");

            // A blank lote leaves the root without the versao attribute and without NFe, while the
            // rest of the steps still run.
            if (!string.IsNullOrWhiteSpace(context.Nota.XmlLote))
            {
                var xDocumentXmlLote = XDocumentHelper.Parse(context.Nota.XmlLote);
                string versionInfo = xDocumentXmlLote.GetFirstAttributeByName("versao").Value;
                var xmlLoteAttributeVersao = new XAttribute("versao", versionInfo);
                xmlDistribuicao.Add(xmlLoteAttributeVersao);
                var nfe = xDocumentXmlLote.GetFirstElementByName("NFe");
                xmlDistribuicao.Add(nfe);
            }

            // protNFe is added only when the stored response is not blank and contains one.
            if (!string.IsNullOrWhiteSpace(context.Nota.XmlRespostaSefaz))
            {
                var xDocumentXmlRespostaSefaz = XDocumentHelper.Parse(context.Nota.XmlRespostaSefaz);
                XElement protNFe = xDocumentXmlRespostaSefaz.GetFirstElementByName("protNFe");

                if (protNFe != null)
                {
                    protNFe.SetAttributeValue("xmlns", CommonConsts.NameSpaceSchemaNFCe);

                    xmlDistribuicao.Add(protNFe);
                }
            }

            // The hook runs last, so any cancellation data comes after NFe and protNFe.
            AddSefazResponseCancelamentoToXmlDistribuicao(context, xmlDistribuicao);

            return xmlDistribuicao.ToString(SaveOptions.DisableFormatting);
        }

        public override string BuildXmlDistribuicao(IXmlDistribuicaoBuilderContext context)
        {
            // Only a null or empty XmlDistribuicao leads to the rebuild. Text made only of
            // whitespace goes to the parse path.
            if (string.IsNullOrEmpty(context.Nota.XmlDistribuicao))
            {
                return BuildXmlDistribuicaoFromNotaRepository(context);
            }

            return BuildXmlDistribuicaoFromMideRepository(context);
        }
    }
}

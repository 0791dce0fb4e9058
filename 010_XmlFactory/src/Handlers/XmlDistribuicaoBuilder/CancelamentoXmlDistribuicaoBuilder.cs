/*
 * For cancelled notes, appends the retEvento element from the context's cancellation SEFAZ
 * response to the end of the nfeProc root built by the base class, declaring the NFC-e namespace
 * on it. Nothing is added when that response, or a retEvento inside it, is missing.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Xml.Linq;

namespace XmlFactory.Handlers.XmlDistribuicaoBuilder
{
    [StatusNotaStrategyId(StatusNota.eCancelado)]
    public class CancelamentoXmlDistribuicaoBuilder : CancelamentoXmlDistribuicaoBaseBuilder
    {
        protected override void AddSefazResponseCancelamentoToXmlDistribuicao(IXmlDistribuicaoBuilderContext context, XElement root)
        {
            XElement xmlSefazResponseCancelamento = context.XmlSefazResponseCancelamento?
                                                           .GetFirstElementByName("retEvento");
            if (xmlSefazResponseCancelamento == null)
            {
                return;
            }

            xmlSefazResponseCancelamento.SetAttributeValue("xmlns", CommonConsts.NameSpaceSchemaNFCe);

            root.Add(xmlSefazResponseCancelamento);
        }
    }
}

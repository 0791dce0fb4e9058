/*
 * Handles notes whose cancellation was rejected: it runs the shared cancellation flow but its hook
 * adds nothing, so the result is only the stored or rebuilt nfeProc.
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace XmlFactory.Handlers.XmlDistribuicaoBuilder
{
    [StatusNotaStrategyId(StatusNota.eRejeitadoCancelamento)]
    public class CancelamentoRejeitadoXmlDistribuicaoBuilder : CancelamentoXmlDistribuicaoBaseBuilder
    {
        [ExcludeFromCodeCoverage]
        protected override void AddSefazResponseCancelamentoToXmlDistribuicao(IXmlDistribuicaoBuilderContext context, XElement root)
        {
            //Do nothing
        }
    }
}

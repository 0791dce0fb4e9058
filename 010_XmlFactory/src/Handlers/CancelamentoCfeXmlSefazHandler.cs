/*
 * Builds the CFeCanc cancellation document for CF-e. XmlCfeCancelamentoElementFactory produces
 * infCFe and then its ide, emit, dest and total children, in that order. The result is returned
 * without a namespace and after invalid characters are cleaned out. The handler is registered for
 * both cancellation-authorized and disablement-authorized statuses, and its product type is CFCE.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using Microsoft.Extensions.Configuration;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    [StatusNotaStrategyId(StatusNota.CancelamentoAutorizado)]
    [StatusNotaStrategyId(StatusNota.InutilizacaoAutorizada)]
    public class CancelamentoCfeXmlSefazHandler : ComplexXmlSefazHandlerBase<DadosCfeCancelamento>
    {
        private const string CFeCancTag = "CFeCanc";

        public override async Task<XDocument> TransformAsync(DadosCfeCancelamento payload, DataEmissor dataEmissor, Certificado certificado = null)
        {

            XElement tagCancelamento = new XElement(CFeCancTag);

            var xmlFactory = new XmlCfeCancelamentoElementFactory(payload, this.Transform);

            var infCFE = xmlFactory.GenerateInfCFeTag();

            var ide = xmlFactory.GenerateIdeTag();
            infCFE.Add(ide);

            var emit = xmlFactory.GenerateEmitTag();
            infCFE.Add(emit);

            var dest = xmlFactory.GenerateDestTag();
            infCFE.Add(dest);

            var total = xmlFactory.GenerateTotalTag();
            infCFE.Add(total);

            tagCancelamento.Add(infCFE);
            // Nothing here is awaited, so the result is wrapped in a completed task.
            return await Task.FromResult(CleanupXmlContentInvalidChars(tagCancelamento));
        }

        public CancelamentoCfeXmlSefazHandler(ICache cache, IXmlSignatureGenerator signedXml, IConfiguration configuration) : base(cache, signedXml, configuration)
        {
            TipoProdutoEmissao = TipoProduto.CFCE;

        }
    }
}

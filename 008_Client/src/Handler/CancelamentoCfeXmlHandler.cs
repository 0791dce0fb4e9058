/*
 * Builds the cancellation XML for a DadosCfeCancelamento payload. The constructor creates a
 * CancelamentoCfeXmlSefazHandler. GenerateXmlAsync fetches the issuer data by the payload's CNPJ
 * and passes it with the payload to that handler's transform. No certificate is loaded and nothing
 * is signed, so the transform result is returned directly.
 */
using Client.Interfaces;
using Microsoft.Extensions.Configuration;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory;
using XmlFactory.Handlers;

namespace Client.Handler
{
    public class CancelamentoCfeXmlHandler : GenerateXmlBaseHandler<DadosCfeCancelamento>
    {
        private readonly CancelamentoCfeXmlSefazHandler _xmlSefazHandler;
        public CancelamentoCfeXmlHandler(ICache cache, IConfiguration configuration) : base(cache)
        {
            _xmlSefazHandler = new CancelamentoCfeXmlSefazHandler(cache, null, configuration);
        }

        protected override async Task<XDocument> GenerateXmlAsync(DadosCfeCancelamento payload)
        {
            var dataEmissor = await GetDataEmissorAsync(payload.GetCnpj());
            var xml = await _xmlSefazHandler.TransformAsync(payload, dataEmissor, null);
            return xml;
        }

        protected override string GetTagVersion()
        {
            // This is the same "versaoDadosEnt" tag that AutorizacaoCfeXmlHandler returns, while
            // the NFC-e handlers use "versao".
            return "versaoDadosEnt";
        }
    }
}

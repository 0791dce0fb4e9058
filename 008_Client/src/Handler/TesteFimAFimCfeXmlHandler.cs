/*
 * Builds the CFe XML for an end-to-end test payload: it looks up issuer data for the payload's
 * CNPJ and passes both to AutorizacaoCfeXmlSefazHandler. The base class then validates it and
 * removes the signature.
 */
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using XmlFactory.Handlers;
using MidaZa.Domain.Interfaces;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System.Xml.Linq;
using MidaZa.Domain.Models;
using Client.Models.RequestPayload;

namespace Client.Handler
{
    public class TesteFimAFimCfeXmlHandler : GenerateXmlBaseHandler<TesteFimAFim>
    {
        private readonly AutorizacaoCfeXmlSefazHandler _xmlSefazHandler;

        public TesteFimAFimCfeXmlHandler(ICache cache, IConfiguration configuration) : base(cache)
        {
            _xmlSefazHandler = new AutorizacaoCfeXmlSefazHandler(cache, null,configuration);
        }

        protected override async Task<XDocument> GenerateXmlAsync(TesteFimAFim payload)
        {
            var dataEmissor = await GetDataEmissorAsync(payload.GetCnpj());
            var xml = await _xmlSefazHandler.TransformAsync(payload, dataEmissor, null);
            return xml;
        }

        protected override string GetTagVersion()
        {
            // Names the attribute whose value the base class reads as the schema version during
            // validation.
            return "versaoDadosEnt";
        }
    }
}

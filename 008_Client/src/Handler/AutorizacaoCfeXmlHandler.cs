/*
 * Builds the authorization XML for a DadosCfe payload. The issuer data is looked up by the
 * payload's CNPJ through the base handler, and then it goes with the payload to
 * AutorizacaoCfeXmlSefazHandler's transform. No certificate is loaded and no signing step runs, so
 * null fills the certificate slots.
 */
using Client.Interfaces;
using Microsoft.Extensions.Configuration;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory;
using XmlFactory.Handlers;

namespace Client.Handler
{
    public class AutorizacaoCfeXmlHandler(ICache cache, IConfiguration configuration) : GenerateXmlBaseHandler<DadosCfe>(cache)
    {
        private readonly AutorizacaoCfeXmlSefazHandler _xmlSefazHandler = new(cache, null, configuration);

        protected override async Task<XDocument> GenerateXmlAsync(DadosCfe payload)
        {
            // DadosCfe derives from DadosNFCe, so the CNPJ is read through the inherited GetCnpj.
            var dataEmissor = await GetDataEmissorAsync(payload.GetCnpj());

            // The certificate argument is null, and the transformed document is returned as is,
            // with no SignAsync call after it.
            var xml = await _xmlSefazHandler.TransformAsync(payload, dataEmissor, null);

            return xml;
        }

        protected override string GetTagVersion()
        {
            // The NFC-e and DadosXml handlers in this document return "versao" here, but this
            // handler returns "versaoDadosEnt".
            return "versaoDadosEnt";
        }
    }
}

/*
 * Builds and signs the authorization XML for a DadosNFCe payload. The constructor wires an
 * AutorizacaoXmlSefazHandler with its own signature generator, key generator and configuration.
 * GenerateXmlAsync loads the issuer data and the certificate by the payload's CNPJ, transforms the
 * payload and then signs the resulting document.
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
    public class AutorizacaoNfceXmlHandler : GenerateXmlBaseHandler<DadosNFCe>
    {
        private readonly ICache _cache;
        private readonly AutorizacaoXmlSefazHandler _xmlSefazHandler;

        protected override async Task<XDocument> GenerateXmlAsync(DadosNFCe payload)
        {

            var dataEmissor = await GetDataEmissorAsync(payload.GetCnpj());
            // Both lookups use the same CNPJ, so the issuer data and the certificate that go into
            // the transform belong to the same issuer.
            var certificado = await GetCertificadoAsync(payload.GetCnpj());

            var xml = await _xmlSefazHandler.TransformAsync(payload, dataEmissor, certificado);
            // Signing comes after the transform because it works on the finished document. The
            // result of SignAsync is not captured, so the xml object handed to it is the value
            // returned.
            await _xmlSefazHandler.SignAsync(xml, certificado, null);
            return xml;
        }

        protected override string GetTagVersion()
        {
            return "versao";
        }

        public AutorizacaoNfceXmlHandler(ICache cache, IConfiguration configuration) : base(cache)
        {
            // Each handler instance creates its own key generator and signature generator. Nothing
            // is shared between instances beyond the cache and the configuration.
            var autorizacaoKeyGenerator = new AutorizacaoKeyGenerator();
            _xmlSefazHandler = new AutorizacaoXmlSefazHandler(cache, new XmlSignatureGenerator(), autorizacaoKeyGenerator,
                configuration);
        }
    }
}

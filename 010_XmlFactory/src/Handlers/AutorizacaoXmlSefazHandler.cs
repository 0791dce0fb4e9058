/*
 * Adapts the shared authorization XML handler to NFC-e documents. The constructor passes the
 * cache, signer, configuration and TipoProduto.NFCe to the base. TransformAsync hands the work to
 * the base's XmlTransformAsync. GetKeyNF fills the base's key hook by forwarding to the injected
 * key generator.
 */
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    /// <summary>
    /// Builds the NFC-e authorization XML; the access key comes from the key generator handed in.
    /// </summary>
    public class AutorizacaoXmlSefazHandler : AutorizacaoXmlSefazHandlerBase<DadosNFCe>
    {
        private readonly IKeyGenerator<DadosNFCe> _keyGenerator;

        protected override string GetKeyNF(DadosNFCe payload, DataEmissor dadosEmissor)
        {
            return _keyGenerator.GenerateKeyNF(payload, dadosEmissor);
        }

        /// <summary>
        /// The certificate is optional and goes to the base unchanged. The task returned is the
        /// base's own task, not awaited here.
        /// </summary>
        public override Task<XDocument> TransformAsync(DadosNFCe payload, DataEmissor dataEmissor, Certificado certificado = null)
        {
            return XmlTransformAsync(payload, dataEmissor, certificado);
        }

        public AutorizacaoXmlSefazHandler(ICache cache,
                IXmlSignatureGenerator signedXml,
                IKeyGenerator<DadosNFCe> keyGenerator,
                IConfiguration configuration)
            : base(cache, signedXml, configuration, TipoProduto.NFCe)
        {
            // Kept only for GetKeyNF. The constructor stores the generator as given, after the
            // base constructor has run.
            _keyGenerator = keyGenerator;
        }
    }
}

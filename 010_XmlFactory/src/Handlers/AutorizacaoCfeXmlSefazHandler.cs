using MidaZa.Domain.Extensions;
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
    /// Builds the CF-e sale the point of sale hands to the SAT. It is not signed here: the SAT
    /// signs the coupon.
    /// </summary>
    public class AutorizacaoCfeXmlSefazHandler : ComplexXmlSefazHandlerBase<DadosCfe>
    {
        private const string CFeTag = "CFe";

        public override async Task<XDocument> TransformAsync(DadosCfe payload, DataEmissor dataEmissor, Certificado certificado = null)
        {
            // Built without a namespace, like the cancellation CF-e.
            XElement tagCFe = new XElement(CFeTag);

            var xmlFactory = new XmlCfeElementFactory(payload, dataEmissor, this.Transform);

            // Must come first: it reads the layout version the item and payment tags depend on.
            var infCFe = xmlFactory.GenerateInfCFeTag();

            infCFe.Add(xmlFactory.GenerateIdeTag());
            infCFe.Add(xmlFactory.GenerateEmitTag());
            infCFe.Add(xmlFactory.GenerateDestTag());
            infCFe.AddNotNull(xmlFactory.GenerateEntregaTag());

            // Only the children of the dets wrapper are added, one det per item.
            foreach (var det in xmlFactory.GenerateDetTag().Elements())
            {
                infCFe.Add(det);
            }

            infCFe.Add(xmlFactory.GenerateTotalTag());
            infCFe.Add(xmlFactory.GenerateMeioPagamentoTag());
            infCFe.AddNotNull(xmlFactory.GenerateInfAdicTag());

            tagCFe.Add(infCFe);
            return await Task.FromResult(CleanupXmlContentInvalidChars(tagCFe));
        }

        public AutorizacaoCfeXmlSefazHandler(ICache cache, IXmlSignatureGenerator signedXml, IConfiguration configuration) : base(cache, signedXml, configuration)
        {
            TipoProdutoEmissao = TipoProduto.CFe;
        }
    }
}

/*
 * Builds an NFe cancellation event, either a plain cancellation or a cancellation by substitution,
 * and then batches and signs it. TransformAsync fills InfEvento and DetEvento from the payload,
 * serializes them through Transform, and puts them inside an evento element. GenerateLote wraps
 * that element in envEvento with an idLote, and SignAsync signs infEvento. The schema version is
 * fixed, and the event Id comes from the injected key generator.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory.Models.Cancelamento;

namespace XmlFactory.Handlers
{
    [StatusNotaStrategyId(StatusNota.Cancelada)]
    public class CancelamentoXmlSefazHandler : ComplexXmlSefazHandlerBase<DadosCancelamento>
    {
        private readonly IKeyGenerator<DadosCancelamento> _keyGenerator;
        /// <summary>
        /// Bypasses the per-state cache lookup of the base class and always returns "1.00",
        /// whatever arguments are passed.
        /// </summary>
        protected override Task<string> GetDefaultSchemaVersionAsync(string versao, DataEmissor emissor)
        {
            return Task.FromResult("1.00");
        }
        protected override string GetKeyNF(DadosCancelamento payload, DataEmissor dadosEmissor)
        {
            return _keyGenerator.GenerateKeyNF(payload, dadosEmissor);
        }

        public override XDocument GenerateLote(XDocument xml, long loteId, bool isAsync)
        {
            XAttribute versao = xml.GetFirstAttributeByName("versao");
            // The versao attribute of the event document is reused on envEvento.
            XElement header = new XElement(CommonConsts.NameSpaceSchemaNFCe + "envEvento", versao);

            // The batch id is zero-padded to 15 digits, for example 7 becomes "000000000000007".
            XElement tagEvento = new XElement(CommonConsts.NameSpaceSchemaNFCe + "idLote", loteId.ToString("D15"));
            header.Add(tagEvento);

            XElement tagEnvioNFeCancelada = xml.Root;
            header.Add(tagEnvioNFeCancelada);

            return new XDocument(header);
        }
        public override async Task<XDocument> SignAsync(XDocument nota, Certificado certificado, DataEmissor dataEmissor = null)
        {
            var cert = TransformX509Certificate(certificado);
            return await SignAsync(nota, "infEvento", cert);
        }

        public override async Task<XDocument> TransformAsync(DadosCancelamento payload, DataEmissor dataEmissor, Certificado certificado = null)
        {

            var produto = dataEmissor.Produtos.First(o => o.Id == (int)TipoProdutoEmissao);
            // The environment type comes from the issuer product matching TipoProdutoEmissao, and
            // First throws if there is none.
            payload.TpAmb = (byte)(produto.TipoAmbiente);

            var schemaVersion = await this.GetDefaultSchemaVersionAsync(payload.Versao, dataEmissor);
            DetEvento detEvento = new DetEvento
            {
                DescEvento = "Cancelamento",
                Versao = schemaVersion,
                XJust = payload.XJust.TrimEnd(Environment.NewLine.ToCharArray()).TrimEnd(),
                NProt = string.Empty
            };

            // nProt stays empty unless an authorization protocol is given.
            if (!string.IsNullOrWhiteSpace(payload.ProtocoloAutorizacao))
            {
                detEvento.NProt = payload.ProtocoloAutorizacao;
            }

            if (payload.TpEvento == (int)TipoEvento.Substituicao)
            {
                var releaseId = Environment.GetEnvironmentVariable("ReleaseId") ?? "DEV";
                var appBuildVersion = releaseId.Replace("Release-", "R");
                // The author organ code is taken from the first two characters of the referenced
                // key, and Substring throws if that key is shorter than two characters.
                detEvento.COrgaoAutor = payload.ChNFeRef.Substring(0, 2);
                detEvento.ChNFeRef = payload.ChNFeRef;
                detEvento.DescEvento = "Cancelamento por substituicao";
                detEvento.TpAutor = "1";
                detEvento.VerAplic = appBuildVersion;
            }
            InfEvento infEvento = new InfEvento
            {
                COrgao = payload.ChNFe.Substring(0, 2),
                VerEvento = schemaVersion,
                TpAmb = payload.TpAmb.ToString(),
                ChNFe = payload.ChNFe,
                CNPJ = payload.GetCnpj(),
                DhEvento = payload.DhEvento,
                TpEvento = payload.TpEvento.ToString(),
                nSeqEvento = "1",
                DetEvento = detEvento,
                Id = GetKeyNF(payload, null)
            };

            var elementoInfEvento = this.Transform.SerializeEntity(infEvento);

            XElement tagEnvioCancelamentoNFe = new XElement(CommonConsts.NameSpaceSchemaNFCe + "evento", new XAttribute("versao", schemaVersion));

            tagEnvioCancelamentoNFe.Add(elementoInfEvento);

            return CleanupXmlContentInvalidChars(tagEnvioCancelamentoNFe);
        }
        public CancelamentoXmlSefazHandler(ICache cache,
                IXmlSignatureGenerator signedXml,
                IKeyGenerator<DadosCancelamento> keyGenerator,
                IConfiguration configuration)
            : base(cache, signedXml, configuration)
        {
            _keyGenerator = keyGenerator;
        }
    }
}

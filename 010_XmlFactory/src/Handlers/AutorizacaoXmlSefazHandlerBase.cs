/*
 * Builds the signed-ready NFe authorization document from a NFC-e style payload and the issuer
 * data, and wraps it for sending. XmlTransformAsync picks the issuer product matching
 * TipoProdutoEmissao, resolves the access key and schema version, and lets an
 * XmlSefazElementFactory produce each child of infNFe in a fixed order. It then adds the QR code
 * and strips invalid characters. GenerateLote and SignAsync take that result and wrap it in an
 * enviNFe batch and sign it over infNFe. The public TransformAsync is not supported here, so
 * derived handlers call XmlTransformAsync.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    public class AutorizacaoXmlSefazHandlerBase<TPayload> : ComplexXmlSefazHandlerBase<TPayload> where TPayload : DadosNFCe
    {
        private const string NFeTag = "NFe";

        protected async Task<XDocument> XmlTransformAsync(TPayload payload, DataEmissor dataEmissor,
            Certificado certificado = null)
        {
            // First throws if the issuer has no product whose Id equals TipoProdutoEmissao, and
            // the payload is also changed here because IdProduto is written back to it.
            var produto = dataEmissor.Produtos.First(o => o.Id == (int)TipoProdutoEmissao);
            payload.IdProduto = TipoProdutoEmissao.ToIntValue();
            var enviromentType = (SefazEnvironment)produto.TipoAmbiente;
            // The build label comes from the ReleaseId environment variable, for example
            // "Release-42" becomes "R42", and it falls back to "DEV" when the variable is unset.
            var releaseId = Environment.GetEnvironmentVariable("ReleaseId") ?? "DEV";
            var appBuildVersion = releaseId.Replace("Release-", "R");

            XElement raiz = new XElement(CommonConsts.NameSpaceSchemaNFCe + NFeTag);

            string keyNF = this.GetKeyNF(payload, dataEmissor);
            var defaultSchema = await this.GetDefaultSchemaVersionAsync(payload.versao, dataEmissor);
            // This is awaited before the element factory is created, and the factory receives the
            // same ConfigurationXml instance.
            await this.ConfigurationXml.CheckUsingNTAsync(dataEmissor.Pessoa.Endereco.UF, dataEmissor.Pessoa.CNPJCPF);

            var elementFactory = new XmlSefazElementFactory(payload, dataEmissor, this.Transform, appBuildVersion, this.ConfigurationXml);
            var infNFe = XmlSefazElementFactory.GenerateInfNFeTag(keyNF, defaultSchema);
            var ide = elementFactory.GenerateIdeTag(keyNF, enviromentType);
            // Referenced-note elements are nested inside ide rather than placed directly under
            // infNFe.
            foreach (var item in elementFactory.GenerateNFrefTag().Elements())
            {
                ide.AddNotNull(item);
            }
            // The order of these additions fixes the order of the children of infNFe in the
            // output.
            infNFe.AddNotNull(ide);

            var emit = elementFactory.GenerateEmitTag();
            infNFe.AddNotNull(emit);

            var avulsa = elementFactory.GenerateTagAvulsa();
            infNFe.AddNotNull(avulsa);

            var dest = elementFactory.GenerateDestTag(enviromentType);
            infNFe.AddNotNull(dest);

            var retirada = elementFactory.GenerateRetiradaTag();
            infNFe.AddNotNull(retirada);

            var entrega = elementFactory.GenerateEntregaTag();
            infNFe.AddNotNull(entrega);

            foreach (var item in elementFactory.GenerateAutTag().Elements())
            {
                infNFe.AddNotNull(item);
            }


            var complexTagDet = elementFactory.GenerateDetTag(enviromentType);
            foreach (var item in complexTagDet.Elements())
            {
                infNFe.AddNotNull(item);
            }

            // This runs only after the det items and emit have both been attached, and it receives
            // the det container and the same emit instance that infNFe holds.
            XmlSefazElementFactoryBase.RemoveTagToISSQN(complexTagDet, emit);

            var total = elementFactory.GenerateTotalTag();
            infNFe.AddNotNull(total);

            var transp = elementFactory.GenerateTranspTag();
            infNFe.AddNotNull(transp);

            var tagCobr = elementFactory.GenerateCobrFatDupTag();
            infNFe.AddNotNull(tagCobr);

            var tagsCobr = elementFactory.GenerateCobrTag();
            foreach (var tag in tagsCobr.Elements())
            {
                infNFe.AddNotNull(tag);
            }

            var tagInfoIntermed = elementFactory.GenerateinfIntermedTag();
            infNFe.AddNotNull(tagInfoIntermed);

            var tagInfoAdicional = elementFactory.GenerateInfAdicTag();
            infNFe.AddNotNull(tagInfoAdicional);

            var tagExport = elementFactory.GenerateExportaTag();
            infNFe.AddNotNull(tagExport);

            var tagCompra = elementFactory.GenerateCompraTag();
            infNFe.AddNotNull(tagCompra);

            // IdSolucao.Value throws when the issuer has no solution id.
            var cacheSolucao = await Cache.GetSolucaoAsync(dataEmissor.Pessoa.IdSolucao.Value);
            var uf = dataEmissor.Pessoa.Endereco.UF;
            var infoRespTec = elementFactory.GenerateInfRespTec(cacheSolucao, keyNF, uf);
            infNFe.AddNotNull(infoRespTec);

            var tagAgro = elementFactory.GenerateAgropecuarioTag();
            infNFe.AddNotNull(tagAgro);

            raiz.Add(infNFe);

            // The QR code builder works on the full root, so infNFe must already be attached to
            // it.
            await this._qrCodeBuilder.GenerateQrCodeAsync(raiz, dataEmissor, certificado, this.ConfigurationXml);
            return CleanupXmlContentInvalidChars(raiz);
        }

        public AutorizacaoXmlSefazHandlerBase(ICache cache, IXmlSignatureGenerator signedXml, Microsoft.Extensions.Configuration.IConfiguration configuration, TipoProduto tipoProduto) : base(cache, signedXml, configuration)
        {
            TipoProdutoEmissao = tipoProduto;
        }
        /// <summary>
        /// Wraps a note in an enviNFe batch. Any existing batch wrapper is first unwrapped back to
        /// the NFe element so that wrapping twice does not nest. For example, loteId 42 is written
        /// as idLote "000000000000042".
        /// </summary>
        public override XDocument GenerateLote(XDocument xml, long loteId, bool isAsync)
        {
            RemoveLoteTagIfExists(ref xml);
            XAttribute versao = xml.GetFirstAttributeByName("versao");
            XElement envioNFe = new XElement(CommonConsts.NameSpaceSchemaNFCe + "enviNFe", new XAttribute("versao", versao.Value),
                new XElement(CommonConsts.NameSpaceSchemaNFCe + "idLote", loteId.ToString("D15")));

            // indSinc is "0" for asynchronous processing and "1" for synchronous processing.
            string syncMode = isAsync ? "0" : "1";
            envioNFe.Add(new XElement(CommonConsts.NameSpaceSchemaNFCe + "indSinc", syncMode));

            // The note is re-parsed from its string form so that the batch holds its own copy.
            var content = XElement.Parse(xml.ToString());
            envioNFe.Add(content);

            return new XDocument(envioNFe);
        }
        /// <summary>
        /// The signature covers the infNFe element.
        /// </summary>
        public override async Task<XDocument> SignAsync(XDocument nota, Certificado certificado, DataEmissor dataEmissor = null)
        {
            var cert = TransformX509Certificate(certificado);
            return await SignAsync(nota, "infNFe", cert);
        }

        /// <summary>
        /// Always throws, and derived handlers build the document through XmlTransformAsync
        /// instead.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override Task<XDocument> TransformAsync(TPayload payload, DataEmissor dataEmissor, Certificado certificado = null)
        {
            throw new NotSupportedException();
        }
    }
}

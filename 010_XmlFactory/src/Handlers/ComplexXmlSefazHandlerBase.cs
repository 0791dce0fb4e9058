/*
 * Serves as the shared base for handlers that build, clean, batch and sign SEFAZ XML. Its
 * constructor creates the transform, the ConfigurationXml and the QR code builder that derived
 * handlers use, and it keeps the injected cache, configuration and signature generator. Its
 * helpers resolve the schema version from cache parameters and configuration, load the
 * certificate, remove an existing batch wrapper, and append a signature to the document root.
 * GetKeyNF must be overridden by any handler that needs an access key.
 */
using MidaZa.Domain.Exceptions;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.RequestPayload;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using Microsoft.Extensions.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    public abstract class ComplexXmlSefazHandlerBase<TPayload> : XmlSefazHandlerBase<TPayload> where TPayload : ICustomData
    {
        /// <summary>
        /// Defaults to NFCE, and derived constructors may replace it before any transform runs.
        /// </summary>
        public TipoProduto TipoProdutoEmissao { get; set; } = TipoProduto.NFCE;

        protected readonly IXmlSefazQrCodeBuilder _qrCodeBuilder;
        protected readonly ICache Cache;
        protected readonly IConfiguration Configuration;
        protected readonly IConfigurationXml ConfigurationXml;
        protected readonly IXmlSignatureGenerator SignedXml;
        protected readonly IMideTransform Transform;
        protected ComplexXmlSefazHandlerBase(ICache cache, IXmlSignatureGenerator signedXml, IConfiguration configuration)
        {
            Cache = cache;
            Transform = new MideTransform();
            this.ConfigurationXml = new ConfigurationXml(this.Cache);
            SignedXml = signedXml;
            Configuration = configuration;
            // The DANFE URL generator shares this handler's transform and signature generator, and
            // the QR code builder depends on it.
            var urlDanfeGerator = new UrlDanfeGenerator(Transform, signedXml);

            _qrCodeBuilder = new XmlSefazQrCodeBuilder(cache, urlDanfeGerator);
        }

        protected static XDocument CleanupXmlContentInvalidChars(XElement elements)
        {
            // The XML is flattened to a string, passed through RemoveAccents and
            // KeepOnlyASCII32to127Chars, and then parsed back into a new document.
            var newXmlContent = elements.ToString().RemoveAccents().KeepOnlyASCII32to127Chars();
            return XDocumentHelper.Parse(newXmlContent);
        }

        /// <summary>
        /// When an enviNFe wrapper is present, the caller's variable is replaced through ref with a
        /// fresh document holding the first NFe element. Otherwise the document is left untouched.
        /// </summary>
        protected static void RemoveLoteTagIfExists(ref XDocument xml)
        {
            var enviNFeTag = xml.GetFirstElementByName("enviNFe");

            if (!(null == enviNFeTag))
            {
                XElement nfeTag = xml.GetFirstElementByName("NFe");
                xml = XDocumentHelper.Parse(nfeTag.ToString());
            }
        }

        protected static X509Certificate2 TransformX509Certificate(Certificado certificado)
        {
            // Any failure, whether in decrypting the password, loading the certificate, or a null
            // certificado, is reported as LoadX509Certificate2Exception.
            try
            {
                string unprotectedData = CryptographyHelper.Decrypt(certificado.Senha);
                return new X509Certificate2(certificado.Conteudo, unprotectedData, X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception ex)
            {
                throw new LoadX509Certificate2Exception($"Unable to handle password value", ex);
            }
        }
        /// <summary>
        /// Picks the requested version, or the per-state cache parameter when none is given, or the
        /// configured MinimalSchemaVersionToUse when that parameter is absent. It then compares the
        /// result against the per-state minimum. Dots are removed before comparing, so "4.00"
        /// against "3.10" compares 400 with 310 and returns "4.00". When the two are equal, the
        /// minimum's string is returned. Both values must parse as decimals, or decimal.Parse
        /// throws.
        /// </summary>
        protected async virtual Task<string> GetDefaultSchemaVersionAsync(string versao, DataEmissor emissor)
        {
            var finalVersion = versao;
            var defaultSchemaVersion = Configuration["MinimalSchemaVersionToUse"];

            var uf = emissor.Pessoa.Endereco.UF;
            if (string.IsNullOrWhiteSpace(versao))
            {
                var schemaVersionId = ParametroConfig.AsVersaoSchema(uf);
                var customSchemaCacheValue = await Cache.GetParametroNovoAsync(schemaVersionId);
                finalVersion = customSchemaCacheValue == null ? defaultSchemaVersion : customSchemaCacheValue.Valor;
            }

            var minSchemaVersionId = ParametroConfig.AsMinimaVersaoSchema(uf);
            var minSchemaVersion = await Cache.GetParametroNovoAsync(minSchemaVersionId);
            minSchemaVersion ??= new ParametroCacheValue
            {
                Valor = defaultSchemaVersion
            };

            var defaultSchema = decimal.Parse(finalVersion.Replace(".", ""));
            var cacheSchema = decimal.Parse(minSchemaVersion.Valor.Replace(".", ""));
            if (defaultSchema > cacheSchema)
            {
                return finalVersion;
            }

            return minSchemaVersion.Valor;
        }
        [ExcludeFromCodeCoverage]
        protected virtual string GetKeyNF(TPayload payload, DataEmissor dadosEmissor)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// The signature produced over the named tag is appended to the root of the same document,
        /// which is then returned. Any failure is rethrown as InvalidOperationException.
        /// </summary>
        protected async Task<XDocument> SignAsync(XDocument nota, string tag, X509Certificate2 certificate)
        {
            try
            {
                var signature = SignedXml.GenerateSHA1Signature(nota, certificate, tag, false);
                nota.Root.Add(signature);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Faild to sign XML", ex);
            }

            return await Task.FromResult(nota);
        }
    }
}

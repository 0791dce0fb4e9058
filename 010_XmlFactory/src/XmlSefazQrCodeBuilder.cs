/*
 * Adds the QR code block to an NFe/NFC-e batch element. GenerateQrCodeAsync reads the version,
 * environment and model from the XML and looks up the cached SEFAZ web-service entry. When neither
 * NT2025_001 flag is set, it also fetches the issuer's token. Both are checked before
 * IUrlDanfeGenerator is asked for the QR code URL. The result is appended to the caller's XElement
 * as an infNFeSupl child, changing it in place; a false return means nothing was appended.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;


namespace XmlFactory
{
    public class XmlSefazQrCodeBuilder : IXmlSefazQrCodeBuilder
    {
        readonly ICache _cache;

        readonly IUrlDanfeGenerator _urlDanfeGenerator;

        public XmlSefazQrCodeBuilder(ICache cache, IUrlDanfeGenerator urlDanfeGenerator)
        {
            _cache = cache;
            _urlDanfeGenerator = urlDanfeGenerator;
        }

        /// <summary>
        /// Each entry pairs a lazy check with the result to return when that check holds. The loop
        /// runs the checks in turn and returns false at the first one that holds, and returns true
        /// otherwise. The null checks sit ahead of the checks that dereference the same object, so
        /// their order matters. Token checks are added only when isQrCodeV3 is false, so a null
        /// token passes in v3 mode.
        /// </summary>
        private static bool CheckIfYouHaveDanfeTokenAndUrl(Token token, WsSefazCacheValue sefazCache, bool isQrCodeV3)
        {
            Dictionary<Func<bool>, bool> listOfVerifications = new Dictionary<Func<bool>, bool>
            {
                { () => sefazCache == null, false },
                { () => string.IsNullOrWhiteSpace(sefazCache.UrlDanfe), false }
            };

            if (!isQrCodeV3)
            {
                listOfVerifications.Add(() => token == null, false);
                listOfVerifications.Add(() => token.IdGov <= 0, false);
                listOfVerifications.Add(() => string.IsNullOrWhiteSpace(token.Valor), false);
            }

            foreach (KeyValuePair<Func<bool>, bool> verification in listOfVerifications)
            {
                if (DefineDecision(verification.Key))
                {
                    return verification.Value;
                }
            }

            return true;
        }

        private static bool DefineDecision(Func<bool> decision)
        {
            return decision();
        }

        public async Task<bool> GenerateQrCodeAsync(XElement xmlLote, DataEmissor dataEmissor, Certificado certificado, IConfigurationXml configurationXml)
        {
            var version = xmlLote.GetFirstAttributeByName("versao").Value;
            // int.Parse throws a FormatException when tpAmb is not an integer.
            var enviroment = int.Parse(xmlLote.GetFirstElementByName("tpAmb").Value); //1 = Prod 2 = Homolog.
            var sefazEnvironment = (SefazEnvironment)enviroment;
            var product = xmlLote.GetFirstElementByName("mod").Value; //55 = NFe 65 = NFce 

            var config = new WsSefazConfig
            {
                Produto = product == CommonConsts.ModeloNFe ? TipoProduto.NFE : TipoProduto.NFCE,
                // The DANFE URLs are cached with the authorization entry of each product.
                SefazActionType = product == CommonConsts.ModeloNFe ? SefazAction.NfeAutorizacao : SefazAction.Autorizacao,
                UF = dataEmissor.Pessoa.Endereco.UF,
                Version = version,
                Enviroment = sefazEnvironment
            };

            var sefazCache = await _cache.GetWsSefazAsync(config);

            Token token = null;
            // Either flag switches to the v3 QR code, which needs no token, so the token lookup is
            // skipped and token stays null.
            bool isQrCodeV3 = configurationXml.UtilizaNT2025_001Uf || configurationXml.UtilizaNT2025_001Cnpj;

            if (!isQrCodeV3)
            {
                token = await _cache.GetTokenAsync(dataEmissor.Pessoa.CNPJCPF, dataEmissor.Pessoa.Endereco.UF);
            }

            if (!CheckIfYouHaveDanfeTokenAndUrl(token, sefazCache, isQrCodeV3))
            {
                return false;
            }

            var nfeDocument = new XDocument(xmlLote);

            var urlQrCode = _urlDanfeGenerator.GetUrlDanfe(nfeDocument, token, sefazCache, sefazEnvironment, certificado, isQrCodeV3, "infNFe");

            // UrlDanfeConsulta becomes urlChave; when it is null or empty, that element is left
            // out.
            GenerateInfNFeSuplTag(xmlLote, urlQrCode, isQrCodeV3, sefazCache.UrlDanfeConsulta);

            return true;
        }

        /// <summary>
        /// Builds infNFeSupl in the NFC-e schema namespace, with qrCode first and the optional
        /// urlChave after it. The block is then appended as the last child of xmlLote.
        /// </summary>
        private static void GenerateInfNFeSuplTag(XElement xmlLote, string qrCode, bool isQrCodeV3, string urlChave = null)
        {
            var infNFeSuplElement = new XElement(CommonConsts.NameSpaceSchemaNFCe + "infNFeSupl");

            var qrCodeElement = GetQrCodeContent(qrCode, isQrCodeV3);

            infNFeSuplElement.Add(qrCodeElement);

            if (!string.IsNullOrEmpty(urlChave))
            {
                var urlChaveElement = new XElement(CommonConsts.NameSpaceSchemaNFCe + "urlChave", urlChave);

                infNFeSuplElement.Add(urlChaveElement);
            }

            xmlLote.Add(infNFeSuplElement);
        }

        /// <summary>
        /// The v3 QR code is written as plain element text, which LINQ to XML escapes. Otherwise
        /// the URL is wrapped in a CDATA section, so characters such as &amp; appear unescaped.
        /// </summary>
        private static XElement GetQrCodeContent(string qrCode, bool isQrCodeV3)
        {
            var qrCodeName = CommonConsts.NameSpaceSchemaNFCe + "qrCode";

            if (isQrCodeV3)
            {
                return new XElement(qrCodeName, qrCode);
            }

            var qrCodeCdata = new XCData(qrCode);

            return new XElement(qrCodeName, qrCodeCdata);
        }

    }
}

/*
 * Builds the NFC-e consultation (QR code) URL from an invoice XML. GetUrlDanfe picks a version
 * string ("3" when the caller asks for QR code v3, otherwise the version configured for the SEFAZ
 * service), packs every input into a UrlDanfeContext and runs the matching static builder from a
 * lazily created dictionary. Version 2 authenticates the query with a SHA-1 hash of the parameters
 * plus the token value. Version 3 adds an RSA signature made with the issuer's certificate, only
 * in contingency (when dhCont is present).
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

namespace XmlFactory
{
    public class UrlDanfeGenerator
        : IUrlDanfeGenerator
    {
        /// <summary>
        /// Created on first use and shared by every instance; only versions "2" and "3" are
        /// registered.
        /// </summary>
        private static readonly Lazy<IDictionary<string, Func<UrlDanfeContext, string>>> Factories
            = new Lazy<IDictionary<string, Func<UrlDanfeContext, string>>>(InitializeFactories);

        private readonly IMideTransform _mideTransform;
        private readonly IXmlSignatureGenerator _signatureGenerator;

        private static readonly Func<UrlDanfeContext, string> GetUrlDanfeV2 = (context) =>
        {
            // Strips the "NFe" prefix from the Id attribute to leave the bare access key.
            string id = context.Xml.GetFirstAttributeByName("Id").Value.Replace("NFe", string.Empty);
            // Characters 8-9 of dhEmi hold the day, so "2024-03-15T10:00:00-03:00" gives "15".
            string dia = context.Xml.GetFirstElementByName("dhEmi").Value.Substring(8, 2);
            string valorTotal = context.Xml.GetFirstElementByName("total").GetFirstElementByName("vNF").Value;
            // The digest is computed even outside contingency, where the URL does not use it.
            string dv = GetDigestValue(context.Xml, context.TagToSign, context.Transform, context.XmlSignatureGenerator);

            // Day, total and digest are included only in contingency, each followed by "|" so the
            // token id joins straight on.
            string diaNfcVlrTotalDv = context.Xml.GetFirstElementByName("dhCont") != null
                                          ? $"{dia}|{valorTotal}|{dv}|"
                                          : string.Empty;

            string template = $"{id}|{context.WsSefaz.UrlDanfeVersao}|{(int)context.Environment}|{diaNfcVlrTotalDv}{context.Token.IdGov}";

            // The token value is appended only to the hashed text, never to the URL itself.
            string textToSignUrl = template + context.Token.Valor;

            string hashToken = context.Transform.EncodeToSHA1(textToSignUrl);

            // Example: key K, version "2", environment 1, no dhCont and IdGov "1" give UrlDanfe +
            // "p=K|2|1|1|" followed by the 40-character SHA-1 hex.
            return $"{context.WsSefaz.UrlDanfe}p=" + template + "|" + hashToken;
        };

        private static readonly Func<UrlDanfeContext, string> GetUrlDanfeV3 = (context) =>
        {
            string id = context.Xml.GetFirstAttributeByName("Id").Value.Replace("NFe", string.Empty);
            // The base parameters are key|3|environment; outside contingency they are used as they
            // are, with no signature.
            string signedUrl = context.WsSefaz.UrlDanfe + $"p={GetSignedContingenciaUrl(id + "|3|" + (int)context.Environment, context.Xml, context.Certificado)}";

            return signedUrl;
        };

        private static string GetDigestValue(
                XDocument xml,
                string tagToSign,
                IMideTransform mideTransform,
                IXmlSignatureGenerator xmlSignatureGenerator)
        {
            string digestValue;

            // Without a tag name, the digest already present in the XML is reused. With one, a
            // fresh SHA-1 digest is computed; the tag name only chooses the branch, because the
            // digest always targets infNFe.
            if (string.IsNullOrWhiteSpace(tagToSign))
            {
                digestValue = xml.GetFirstElementByName("DigestValue").Value;

                // The digest text is hex-encoded per character, so a base64 digest doubles in
                // length.
                return mideTransform.EncodeToHexadecimal(digestValue);
            }

            digestValue = xmlSignatureGenerator.GetSHA1DigestValue(xml, "infNFe");

            return mideTransform.EncodeToHexadecimal(digestValue);
        }

        private static string GetSignedContingenciaUrl(string baseUrl, XDocument xml, Certificado certificado)
        {
            if (xml.GetFirstElementByName("dhCont") == null)
            {
                return baseUrl;
            }

            string diaEmitido = xml.GetFirstElementByName("dhEmi").Value.Substring(8, 2);

            string valorTotal = xml.GetFirstElementByName("total").GetFirstElementByName("vNF").Value;

            (string tipo, string idDestinatario) = GetTipoAndIdDestinatario(xml);

            // Example: "K|3|1|15|25.90|2|12345678909" is the text before the signature is
            // appended. With no recipient, tipo and the id are empty, so the text ends in "||".
            string textToSignUrl = baseUrl + "|" + diaEmitido + "|" + valorTotal + "|" + tipo + "|" + idDestinatario;

            string signedDataBase64 = QRCodeSignature(textToSignUrl, certificado: certificado);

            var newUrl = textToSignUrl + "|" + signedDataBase64;

            return newUrl;
        }

        /// <summary>
        /// Checks CNPJ, then CPF, then the foreign id, returning type "1", "2" or "3" for the first
        /// one that is not blank. A missing dest element, or no id at all, yields two empty
        /// strings.
        /// </summary>
        private static (string, string) GetTipoAndIdDestinatario(XDocument xml)
        {
            var destinatario = xml.GetFirstElementByName("dest");

            string idDestinatario = destinatario?.GetFirstElementByName("CNPJ")?.Value;

            if (!string.IsNullOrWhiteSpace(idDestinatario))
            {
                return ("1", idDestinatario);
            }

            idDestinatario = destinatario?.GetFirstElementByName("CPF")?.Value;

            if (!string.IsNullOrWhiteSpace(idDestinatario))
            {
                return ("2", idDestinatario);
            }

            idDestinatario = destinatario?.GetFirstElementByName("idEstrangeiro")?.Value;

            if (!string.IsNullOrWhiteSpace(idDestinatario))
            {
                return ("3", idDestinatario);
            }

            return (string.Empty, string.Empty);
        }

        private static string GetUrlDanfeVersao(UrlDanfeContext context)
        {
            // A v3 request overrides the configured version. Otherwise a configured version other
            // than "2" or "3" makes the dictionary lookup throw KeyNotFoundException.
            if (context.IsQRCodeV3)
            {
                return "3";
            }

            return context.WsSefaz.UrlDanfeVersao;
        }

        private static IDictionary<string, Func<UrlDanfeContext, string>> InitializeFactories()
        {
            return new Dictionary<string, Func<UrlDanfeContext, string>>
                   {
                       { "2", GetUrlDanfeV2 },
                       { "3", GetUrlDanfeV3 }
                   };
        }

        private static string QRCodeSignature(string data, Certificado certificado)
        {
            // Decrypts the stored certificate password just before the certificate content is
            // loaded with machine key storage.
            var password = CryptographyHelper.Decrypt(certificado.Senha);

            var x509 = new X509Certificate2(certificado.Conteudo, password, X509KeyStorageFlags.MachineKeySet);

            var whatToSign = Encoding.UTF8.GetBytes(data);

            using (RSA rsa = x509.GetRSAPrivateKey())
            {
                // Signs the UTF-8 bytes with RSA using SHA-1 and PKCS#1 v1.5 padding, and returns
                // the signature as base64.
                return Convert.ToBase64String(rsa.SignData(whatToSign, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
            }
        }

        public string GetUrlDanfe(XDocument xml, Token token, WsSefazCacheValue wsSefaz, SefazEnvironment sefazEnvironment, Certificado certificado, bool isQrCodeV3, string tagToSign = null)
        {
            // When no consultation URL is configured, null is returned instead of a URL or an
            // exception.
            if (string.IsNullOrEmpty(wsSefaz.UrlDanfe))
            {
                return null;
            }

            var context = new UrlDanfeContext
            {
                Certificado = certificado,
                Environment = sefazEnvironment,
                XmlSignatureGenerator = _signatureGenerator,
                TagToSign = tagToSign,
                Token = token,
                Transform = _mideTransform,
                IsQRCodeV3 = isQrCodeV3,
                WsSefaz = wsSefaz,
                Xml = xml
            };

            string urlDanfeVersao = GetUrlDanfeVersao(context);

            return Factories.Value[urlDanfeVersao].Invoke(context);
        }

        public UrlDanfeGenerator(IMideTransform mideTransform, IXmlSignatureGenerator signatureGenerator)
        {
            _mideTransform = mideTransform;
            _signatureGenerator = signatureGenerator;
        }

        /// <summary>
        /// Carries per-call inputs and the injected services, so the static builders stay stateless
        /// and share one signature.
        /// </summary>
        private sealed class UrlDanfeContext
        {
            public Certificado Certificado { get; set; }

            public SefazEnvironment Environment { get; set; }

            public bool IsQRCodeV3 { get; set; }

            public string TagToSign { get; set; }

            public Token Token { get; set; }

            public IMideTransform Transform { get; set; }

            public WsSefazCacheValue WsSefaz { get; set; }

            public XDocument Xml { get; set; }

            public IXmlSignatureGenerator XmlSignatureGenerator { get; set; }
        }
    }
}

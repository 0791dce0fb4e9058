/*
 * Produces XML digital signatures with RSA-SHA1 and SHA-1 digests. GenerateSHA1Signature signs the
 * element named by a tag with a certificate and returns the Signature element without inserting it
 * anywhere. GetSHA1DigestValue runs the same path with a throwaway self-signed certificate from
 * GenerateCertificate and a random key, and keeps only the DigestValue.
 */
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces.SefazXml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace XmlFactory
{
    /// <summary>
    /// Classe para assinar o xml da NFe com SHA-1.
    /// </summary>
    public class XmlSignatureGenerator : IXmlSignatureGenerator
    {
        /// <summary>
        /// Size of the random RSA key used when isFakeCertificate is true; the key created inside
        /// GenerateCertificate is 1024 bits.
        /// </summary>
        const int _dwKeySize = 2048;

        /// <summary>
        /// Builds a self-signed certificate whose subject and issuer are the same CN name. The
        /// serial is a random 120-bit probable prime, validity runs from seven days ago to a
        /// hundred years ahead, and the certificate is signed with MD5WithRSA by its own key. It is
        /// returned as PFX bytes protected by the given password, ready for the X509Certificate2
        /// constructor.
        /// </summary>
        static byte[] GenerateCertificate(string subjectName, string password)
        {
            RsaKeyPairGenerator rsaKeyPairGenerator = new RsaKeyPairGenerator();

            rsaKeyPairGenerator.Init(new KeyGenerationParameters(new SecureRandom(new CryptoApiRandomGenerator()), 1024));

            AsymmetricCipherKeyPair subjectKeyPair = rsaKeyPairGenerator.GenerateKeyPair();

            X509V3CertificateGenerator certificateGenerator = new X509V3CertificateGenerator();

            X509Name subjectDN = new X509Name("CN=" + subjectName);

            BigInteger serialNumber = BigInteger.ProbablePrime(120, new Random());

            Asn1SignatureFactory signatureFactory = new Asn1SignatureFactory("MD5WithRSA", subjectKeyPair.Private);

            // Generator properties and generate the certificate
            certificateGenerator.SetSerialNumber(serialNumber);

            certificateGenerator.SetSubjectDN(subjectDN);

            certificateGenerator.SetIssuerDN(subjectDN);

            certificateGenerator.SetNotAfter(DateTime.Now.AddYears(100));

            certificateGenerator.SetNotBefore(DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0)));

            certificateGenerator.SetPublicKey(subjectKeyPair.Public);

            // Add extensions
            certificateGenerator.AddExtension(X509Extensions.AuthorityKeyIdentifier.Id, false, new AuthorityKeyIdentifier(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(subjectKeyPair.Public), new GeneralNames(new GeneralName(subjectDN)), serialNumber));

            certificateGenerator.AddExtension(X509Extensions.ExtendedKeyUsage.Id, false, new ExtendedKeyUsage(new List<DerObjectIdentifier> { new DerObjectIdentifier("1.3.6.1.5.5.7.3.1") }));

            Org.BouncyCastle.X509.X509Certificate bouncyCastleCertificate = certificateGenerator.Generate(signatureFactory);

            return DotNetUtilities.ToX509Certificate(bouncyCastleCertificate).Export(X509ContentType.Pfx, password);
        }

        public XElement GenerateSHA1Signature(XDocument document, X509Certificate2 certificate, string tag, bool isFakeCertificate = false)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            var xmlDocument = new XmlDocument();

            // The signature covers this filtered text rather than the original XDocument, so the
            // digest reflects the output of RemoveAccents and KeepOnlyASCII32to127Chars.
            var xml = document.ToString().RemoveAccents().KeepOnlyASCII32to127Chars();

            xmlDocument.LoadXml(xml);

            var signedXml = new SignedXml(xmlDocument);

            signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";

            // With a fake certificate, a fresh random key signs. The SignatureValue is then
            // meaningless, but the DigestValue is unaffected, because it depends only on the
            // referenced content and the transforms.
            if (isFakeCertificate)
            {
                RSACryptoServiceProvider key = new RSACryptoServiceProvider(_dwKeySize);

                signedXml.SigningKey = key;
            }
            else
            {
                // If the certificate has no private key, the signing key is null and
                // ComputeSignature fails.
                signedXml.SigningKey = (certificate.HasPrivateKey ? certificate.GetRSAPrivateKey() : null);
            }

            Reference reference = new Reference();

            // An empty URI references the whole document. It is replaced below when the tagged
            // element has an Id or id attribute; for example, Id="NFe123" gives #NFe123.
            reference.Uri = String.Empty;

            /* Much like in the signing process, get the element we wish to sign based
            * on its name. Again, we use Item(0) to select the elements that matches
            * this name in the loaded document (XmlDoc) and get its OuterXml value */
            var idsnota = xmlDocument.GetElementsByTagName(tag);

            // Item(0) takes the first element with that tag, which must exist; if the tag is
            // missing, Item(0) is null and this loop throws.
            foreach (XmlAttribute att in idsnota.Item(0).Attributes)
            {
                if (att.Name.Equals("Id") || att.Name.Equals("id"))
                {
                    reference.Uri = "#" + att.InnerText;
                    break;
                }
            }

            // The enveloped transform drops the Signature element from the digested content, and
            // C14N canonicalizes that content. Together they let the signature be inserted into
            // the signed element later without changing the digest.
            var env = new XmlDsigEnvelopedSignatureTransform();

            reference.AddTransform(env);

            var c14 = new XmlDsigC14NTransform();

            reference.AddTransform(c14);

            reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";

            signedXml.AddReference(reference);

            var keyInfo = new KeyInfo();

            keyInfo.AddClause(new KeyInfoX509Data(certificate));

            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();

            //Return the  Signature

            return XElement.Parse(signedXml.GetXml().OuterXml);
        }

        /// <summary>
        /// The certificate here only fills KeyInfo. Signing runs with isFakeCertificate set to
        /// true, and the digest ignores the key, so the returned DigestValue matches what a real
        /// certificate would give for the same document and tag.
        /// </summary>
        public string GetSHA1DigestValue(XDocument document, string tag)
        {
            const string senha = "senha";

            var certificado = new X509Certificate2(GenerateCertificate("certificado", senha), senha, X509KeyStorageFlags.MachineKeySet);

            var XmlAssinado = GenerateSHA1Signature(document, certificado, tag, true);

            return XmlAssinado.GetFirstElementByName("DigestValue").Value;
        }

    }
}

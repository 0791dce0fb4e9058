/*
 * Contract for SHA1 XML signatures. It builds a signature element for a tag with a certificate, or
 * returns just the digest value for a tag.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    public interface IXmlSignatureGenerator
    {
        XElement GenerateSHA1Signature(XDocument document, X509Certificate2 certificate, string tag, bool isFakeCertificate = false);

        string GetSHA1DigestValue(XDocument document, string tag);
    }
}

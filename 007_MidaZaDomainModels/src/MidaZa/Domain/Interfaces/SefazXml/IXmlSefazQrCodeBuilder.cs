/*
 * Contract that generates a QR code for a batch XML element, given issuer, certificate and XML
 * configuration, and reports success.
 */
using System.Threading.Tasks;
using System.Xml.Linq;
using MidaZa.Domain.Models.Config;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    public interface IXmlSefazQrCodeBuilder
    {
        Task<bool> GenerateQrCodeAsync(XElement xmlLote, DataEmissor dataEmissor, Certificado certificado, IConfigurationXml configurationXml);
    }
}

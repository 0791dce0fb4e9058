/*
 * Contract that builds a DANFE URL string from the XML, token, web service settings, environment
 * and certificate. It also takes a QR code v3 flag and an optional tag.
 */
using System.Xml.Linq;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;

namespace MidaZa.Domain.Interfaces.SefazXml
{
    public interface IUrlDanfeGenerator
    {
        string GetUrlDanfe(XDocument xml, Token token, WsSefazCacheValue wsSefaz, SefazEnvironment sefazEnvironment, Certificado certificado, bool isQrCodeV3, string tagToSign = null);
    }
}

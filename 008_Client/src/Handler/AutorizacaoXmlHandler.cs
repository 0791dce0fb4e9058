/*
 * Produces a signed XML for a DadosXml payload that already carries XML text, using
 * ContingenciaXmlSefazHandler. GenerateXmlAsync loads the issuer data and the certificate by CNPJ.
 * It transforms the payload and signs the transformed document with the certificate and the issuer
 * data.
 */
using Client.Interfaces;
using Microsoft.Extensions.Configuration;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory;
using XmlFactory.Handlers;

namespace Client.Handler
{
    public class AutorizacaoXmlHandler(ICache cache, IConfiguration configuration) : GenerateXmlBaseHandler<DadosXml>(cache)
    {
        private readonly ContingenciaXmlSefazHandler _xmlSefazHandler = new(cache, new XmlSignatureGenerator(), configuration);

        protected override async Task<XDocument> GenerateXmlAsync(DadosXml payload)
        {
            var dataEmissor = await GetDataEmissorAsync(payload.GetCnpj());
            var certificado = await GetCertificadoAsync(payload.GetCnpj());
            var xml = XDocumentHelper.Parse(payload.Xml);
            var infNFeSupl = xml.GetFirstElementByName("infNFeSupl");
            // The null-conditional call makes a document without an infNFeSupl element a no-op
            // instead of an exception.
            infNFeSupl?.Remove();
            // TransformAsync builds its document from the payload, the issuer data and the
            // certificate, and that result is what gets signed and returned.
            xml = await _xmlSefazHandler.TransformAsync(payload, dataEmissor, certificado);
            // Unlike the NFC-e handler, which passes null, this call passes the issuer data as the
            // third argument to SignAsync.
            await _xmlSefazHandler.SignAsync(xml, certificado, dataEmissor);

            return xml;
        }

        protected override string GetTagVersion()
        {
            return "versao";
        }
    }
}

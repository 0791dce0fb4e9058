/*
 * Builds the consReciNFe request that queries a batch by its receipt number. The request carries
 * the payload's schema version, the numeric environment type and nRec, and involves no cache or
 * signing.
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace XmlFactory.Handlers
{
    public class ConsultaLoteXmlSefazHandler : XmlSefazHandlerBase<DadosConsultaLote>
    {
        public override Task<XDocument> TransformAsync(DadosConsultaLote payload, DataEmissor dataEmissor, Certificado certificado = null)
        {
            XElement raiz = new XElement(CommonConsts.NameSpaceSchemaNFCe + "consReciNFe", new XAttribute("versao", payload.VersaoSchema));
            raiz.Add(new XElement(CommonConsts.NameSpaceSchemaNFCe + "tpAmb", (int)payload.GetTipoAmbiente()));
            raiz.Add(new XElement(CommonConsts.NameSpaceSchemaNFCe + "nRec", payload.NumeroRecibo));
            return Task.FromResult(new XDocument(raiz));
        }
    }
}

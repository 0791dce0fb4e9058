/*
 * Builds the consSitNFe request that queries a note's status by its access key. The request
 * carries the schema version, the numeric environment type and the fixed service value
 * "CONSULTAR".
 */
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models;
using MidaZa.Domain.Models.Config;
using MidaZa.Domain.Models.RequestPayload.Consulta;
using Microsoft.Extensions.Configuration;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using XmlFactory;


namespace XmlFactory.Handlers
{
    public class ConsultaProtocoloXmlSefazHandler : XmlSefazHandlerBase<DadosConsultaProtocolo>
    {
        public override Task<XDocument> TransformAsync(DadosConsultaProtocolo payload, DataEmissor dataEmissor, Certificado certificado = null)
        {

            try
            {
                var raiz = new XElement(CommonConsts.NameSpaceSchemaNFCe + "consSitNFe",
                    new XAttribute("versao", payload.VersaoSchema),
                    new XElement(CommonConsts.NameSpaceSchemaNFCe + "tpAmb", (int)payload.GetTipoAmbiente()),
                    new XElement(CommonConsts.NameSpaceSchemaNFCe + "xServ", "CONSULTAR"),
                    new XElement(CommonConsts.NameSpaceSchemaNFCe + "chNFe", payload.ChaveNota));
                return Task.FromResult(new XDocument(raiz));
            }
            catch (Exception ex)
            {
                // Any failure while building the request is rethrown as InvalidCastException, with
                // the original exception kept as the inner exception.
                throw new InvalidCastException("Falha inesperada na transformação dos dados no padrão XML SEFAZ.\n", ex);
            }
        }
    }
}

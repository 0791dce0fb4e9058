/*
 * Flat external view of a fiscal document: identifiers, status codes and descriptions, protocol
 * numbers, XML payloads, flags and a timestamp for each recorded step. Its dates are DateTime,
 * unlike the DateTimeOffset fields of NotaBase, so no offset travels with them. StatusNota,
 * HubFiscal and TipoAutorizacao are raw bytes with no enum mapping here.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.External
{
    [ExcludeFromCodeCoverage]
    public class Nota
    {
        /// <summary>
        /// ChaveAcessoMid and ChaveAcessoRecebida are separate strings, and nothing here requires
        /// them to match.
        /// </summary>
        public string ChaveAcessoMid { get; set; }
        public string ChaveAcessoRecebida { get; set; }
        public string Cnpj { get; set; }
        public string CnpjEmissorEntrada { get; set; }
        public string CodigoSorteioPremiado { get; set; }
        public string CodStatus { get; set; }
        public string CodStatusNota { get; set; }
        /// <summary>
        /// Nullable timestamps can be absent. Only DataHoraRecepcao and Emissao are non-nullable,
        /// and they hold DateTime.MinValue when unset.
        /// </summary>
        public System.DateTime? ConsultaExterna { get; set; }
        public System.DateTime? DataHoraAutorizacao { get; set; }
        public System.DateTime? DataHoraCancelamento { get; set; }
        public System.DateTime? DataHoraContingencia { get; set; }
        public System.DateTime? DataHoraDenegada { get; set; }
        public System.DateTime? DataHoraExportXmlS3 { get; set; }
        public System.DateTime? DataHoraInutilizacao { get; set; }
        public System.DateTime? DataHoraRecClient { get; set; }
        public System.DateTime DataHoraRecepcao { get; set; }
        public System.DateTime? DataHoraRetClient { get; set; }
        public System.DateTime? DataHoraRetorno { get; set; }
        public System.DateTime? DataIntegracao { get; set; }
        public string DescrStatus { get; set; }
        public string DescrStatusNota { get; set; }
        public string Email { get; set; }
        public System.DateTime Emissao { get; set; }
        /// <summary>
        /// These four flags are independent bools that default to false. Nothing here keeps
        /// HadProcessoIncompleto and HasProcessoIncompleto consistent with each other.
        /// </summary>
        public bool HadProcessoIncompleto { get; set; }
        public bool HasContingencia { get; set; }
        public bool HasContingenciaInProgress { get; set; }
        public bool HasProcessoIncompleto { get; set; }
        /// <summary>
        /// HubFiscal is a raw byte, so only values 0 to 255 fit.
        /// </summary>
        public byte HubFiscal { get; set; }
        public int IdProduto { get; set; }
        public bool IndicaCancelada { get; set; }
        public string JustificaContingencia { get; set; }
        public string MensagemSorteioPremiado { get; set; }
        public string Modelo { get; set; }
        /// <summary>
        /// As in NotaRangeQuery, Numero and NumeroFinal can give the start and end of a number
        /// range. Both are longs that default to 0.
        /// </summary>
        public long Numero { get; set; }
        public long NumeroFinal { get; set; }
        /// <summary>
        /// Protocol names here differ from NotaBase, which uses ProtocoloAutoriza and
        /// ProtocoloCancela.
        /// </summary>
        public string ProtocoloAutorizacao { get; set; }
        public string ProtocoloCancelamento { get; set; }
        public string ProtocoloDenegada { get; set; }
        public string ProtocoloInutilizacao { get; set; }
        public string Serie { get; set; }
        public byte StatusNota { get; set; }
        public byte TipoAutorizacao { get; set; }
        public string XmlDistribuicao { get; set; }
        public string XmlEventoDistribuicao { get; set; }
        public string XmlExportPath { get; set; }
        public string XmlRecebido { get; set; }
    }
}

/*
 * Root of the data-consolidation payload for one fiscal document. It holds flat identification,
 * status, protocol, XML and timestamp fields, plus child collections of events, correction
 * letters, lots and integrator reconciliations. The constructor creates empty lists for those four
 * collections, so callers can add entries without null checks. Each NotaLote in turn starts with
 * its own NotaLoteMov list, and each movement starts with its own NotaLoteMovEmail list, forming a
 * tree below this root.
 */
using System.Diagnostics.CodeAnalysis;
using MidaZa.Domain.Enums;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaBase : EntityIdentity
    {
        /// <summary>
        /// Every new NotaBase gets its own four list instances, so instances never share children.
        /// </summary>
        public NotaBase()
        {
            NotaEventos = new System.Collections.Generic.List<NotaEvento>();
            NotaCartaCorrecao = new System.Collections.Generic.List<NotaCartaCorrecao>();
            NotaLotes = new System.Collections.Generic.List<NotaLote>();
            NotaConciliacoesIntegrador = new System.Collections.Generic.List<NotaConciliaIntegrador>();
        }

        public string ChaveAcessoMid { get; set; }
        public string ChaveAcessoRecebida { get; set; }
        /// <summary>
        /// CNPJ_CPF holds its identifier as one string, with no format check here.
        /// </summary>
        public string CNPJ_CPF { get; set; }
        public string CNPJEmissorEntrada { get; set; }
        public string CodStatus { get; set; }
        /// <summary>
        /// Timestamps are DateTimeOffset, so the offset is kept with each value. Only
        /// DataHoraRecepcao and Emissao are required, and they hold DateTimeOffset.MinValue when
        /// unset.
        /// </summary>
        public System.DateTimeOffset? ConsultaExterna { get; set; }
        public System.DateTimeOffset? DataHoraAutorizacao { get; set; }
        public System.DateTimeOffset? DataHoraCancelamento { get; set; }
        public System.DateTimeOffset? DataHoraContingencia { get; set; }
        public System.DateTimeOffset? DataHoraDenegada { get; set; }
        public System.DateTimeOffset? DataHoraExportXmlS3 { get; set; }
        public System.DateTimeOffset? DataHoraInutilizacao { get; set; }
        public System.DateTimeOffset DataHoraRecepcao { get; set; }
        public System.DateTimeOffset? DataHoraRetorno { get; set; }
        public System.DateTimeOffset? DataIntegracao { get; set; }
        public string DescrStatus { get; set; }
        /// <summary>
        /// DtHoraRec* and DtHoraRet* come in pairs for each suffix (Autoriza, Cancela, Client,
        /// Denegada, Inutiliza). Each is nullable and independent, and nothing links a Rec value to
        /// its Ret value.
        /// </summary>
        public System.DateTimeOffset? DtHoraRecAutoriza { get; set; }
        public System.DateTimeOffset? DtHoraRecCancela { get; set; }
        public System.DateTimeOffset? DtHoraRecClient { get; set; }
        public System.DateTimeOffset? DtHoraRecDenegada { get; set; }
        public System.DateTimeOffset? DtHoraRecInutiliza { get; set; }
        public System.DateTimeOffset? DtHoraRetAutoriza { get; set; }
        public System.DateTimeOffset? DtHoraRetCancela { get; set; }
        public System.DateTimeOffset? DtHoraRetClient { get; set; }
        public System.DateTimeOffset? DtHoraRetDenegada { get; set; }
        public System.DateTimeOffset? DtHoraRetInutiliza { get; set; }
        public string Email { get; set; }
        public System.DateTimeOffset Emissao { get; set; }
        /// <summary>
        /// HubFiscal, StatusNota and TipoAutorizacao are raw bytes, not the StatusNota enum used by
        /// RepositoryDataBase and DownloadEntity, so any value from 0 to 255 fits.
        /// </summary>
        public byte HubFiscal { get; set; }
        public int IdProduto { get; set; }
        public bool IndicaCancelada { get; set; }
        public string JustificaContingencia { get; set; }
        /// <summary>
        /// MensagemInteresse is not initialised and stays null unless set.
        /// </summary>
        public MensagemInteresseSefaz MensagemInteresse { get; set; }
        public string Modelo { get; set; }
        /// <summary>
        /// These collections are typed as ICollection, so any collection type can be assigned.
        /// Setting one to null replaces the empty list the constructor created.
        /// </summary>
        public System.Collections.Generic.ICollection<NotaCartaCorrecao> NotaCartaCorrecao { get; set; }
        public System.Collections.Generic.ICollection<NotaConciliaIntegrador> NotaConciliacoesIntegrador { get; set; }
        public System.Collections.Generic.ICollection<NotaEvento> NotaEventos { get; set; }
        public System.Collections.Generic.ICollection<NotaLote> NotaLotes { get; set; }
        /// <summary>
        /// As in NotaRangeQuery, Numero and NumeroFinal can give the start and end of a number
        /// range.
        /// </summary>
        public long Numero { get; set; }
        public long NumeroFinal { get; set; }
        /// <summary>
        /// Protocol fields here end in Autoriza and Cancela, whereas Nota uses ProtocoloAutorizacao
        /// and ProtocoloCancelamento. Mapping between the two models therefore needs explicit
        /// renames.
        /// </summary>
        public string ProtocoloAutoriza { get; set; }
        public string ProtocoloCancela { get; set; }
        public string ProtocoloDenegada { get; set; }
        public string ProtocoloInutiliza { get; set; }
        public string Serie { get; set; }
        public byte StatusNota { get; set; }
        public byte TipoAutorizacao { get; set; }
        public string XmlDistribuicao { get; set; }
        public string XmlExportPath { get; set; }
        public string XmlRecebido { get; set; }

    }
}

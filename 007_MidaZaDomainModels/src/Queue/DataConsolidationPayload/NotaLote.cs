/*
 * Lot entry under NotaBase.NotaLotes: lot date, optional issue time and token, service ids,
 * receipt number, byte status, state, schema version and lot XML. It also owns a child list of
 * NotaLoteMov movements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaLote : EntityIdentity
    {
        /// <summary>
        /// Starts with an empty NotaLoteMov list, so movements can be added straight away. Each lot
        /// gets its own list.
        /// </summary>
        public NotaLote()
        {
            NotaLoteMov = new System.Collections.Generic.List<NotaLoteMov>();
        }

        /// <summary>
        /// DataLote is required and holds DateTimeOffset.MinValue when unset. Emissao and IdToken
        /// are nullable and may be absent.
        /// </summary>
        public System.DateTimeOffset DataLote { get; set; }
        public System.DateTimeOffset? Emissao { get; set; }
        public int GrupoServico { get; set; }
        public Guid? IdToken { get; set; }
        public int IdTpServico { get; set; }
        public ICollection<NotaLoteMov> NotaLoteMov { get; set; }
        public string NrRecibo { get; set; }
        public byte Status { get; set; }
        public string UF { get; set; }
        public string VersaoSchema { get; set; }
        public string XmlLote { get; set; }
    }
}

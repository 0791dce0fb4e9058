/*
 * Movement under a NotaLote. It holds the CodStatus and CodStatusNota code/description pairs, send
 * and return times, a send count, a byte status and return XML, plus child email entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaLoteMov : EntityIdentity
    {
        /// <summary>
        /// Creates an empty NotaLoteMovEmail list for each instance, so emails can be added without
        /// a null check.
        /// </summary>
        public NotaLoteMov()
        {
            NotaLoteMovEmail = new System.Collections.Generic.List<NotaLoteMovEmail>();
        }

        public string CodStatus { get; set; }
        public string CodStatusNota { get; set; }
        public string DescrStatus { get; set; }
        public string DescrStatusNota { get; set; }
        /// <summary>
        /// Envio is required and holds DateTimeOffset.MinValue when unset, while Retorno is
        /// nullable.
        /// </summary>
        public DateTimeOffset Envio { get; set; }
        public ICollection<NotaLoteMovEmail> NotaLoteMovEmail { get; set; }
        /// <summary>
        /// QtdEnvio is a plain int that starts at 0, and nothing here increments it.
        /// </summary>
        public int QtdEnvio { get; set; }
        public DateTimeOffset? Retorno { get; set; }
        public byte StatusLoteMov { get; set; }
        public string XmlRetorno { get; set; }
    }
}

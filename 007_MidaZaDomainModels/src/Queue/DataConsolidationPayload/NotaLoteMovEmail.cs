/*
 * Email entry under NotaLoteMov: target address, optional send and return times, notes, byte
 * status, service ids, state and schema version.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaLoteMovEmail : EntityIdentity
    {
        public string EmailEnvio { get; set; }
        public System.DateTimeOffset? Envio { get; set; }
        /// <summary>
        /// GrupoServico and IdTpServico are bytes here but ints in NotaEvento and NotaLote, so
        /// values above 255 do not fit when copying between them.
        /// </summary>
        public byte GrupoServico { get; set; }
        public byte IdTpServico { get; set; }
        public string Obs { get; set; }
        public System.DateTimeOffset? Retorno { get; set; }
        public byte StatusEmail { get; set; }
        public string UF { get; set; }
        public string VersaoSchema { get; set; }
    }
}

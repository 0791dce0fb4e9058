/*
 * Event entry under NotaBase.NotaEventos: service group and type ids, protocol, state, schema
 * version and distribution XML, with identity taken from EntityIdentity.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaEvento : EntityIdentity
    {
        public int GrupoServico { get; set; }
        public int IdTpServico { get; set; }
        public string Protocolo { get; set; }
        public string UF { get; set; }
        public string VersaoSchema { get; set; }
        public string XmlDistribuicao { get; set; }
    }
}

/*
 * Extends DadosCancelamento with a ProtocoloConciliacao string and a DetPagList of
 * DadosPagamentoConciliacaoFinanceira entries.
 */
using MidaZa.Domain.Models.RequestPayload.Cancelamento;
using System.Collections.Generic;

namespace Client.Common.External.Model
{
    public class DadosConciliacaoFinanceira : DadosCancelamento
    {
        public IEnumerable<DadosPagamentoConciliacaoFinanceira> DetPagList { get; set; }
        public string ProtocoloConciliacao { get; set; }
    }
}

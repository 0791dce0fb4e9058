/*
 * Payment transaction record whose numeric, date and amount fields are all nullable, so missing
 * data stays null rather than defaulting to zero.
 */
using System;
using System.Collections.Generic;

namespace Client.Common.Models.IntegradorFiscal
{
    public class TransacoesEntity
    {
        public string BandeiraCartao { get; set; }
        public int? CodigoMetodoPagamento { get; set; }
        public DateTime? DataTransacao { get; set; }
        public string DescricacaoFatura { get; set; }
        public int? Id { get; set; }
        /// <summary>
        /// Parametros holds more TransacoesEntity instances, so entries nest in the same shape. The
        /// list stays null unless assigned.
        /// </summary>
        public List<TransacoesEntity> Parametros { get; set; }
        public int? QuantidadeParcelas { get; set; }
        public string ReferenciaTransacao { get; set; }
        public int? TempoEspera { get; set; }
        public string TipoPagamento { get; set; }
        public decimal? ValorTransacao { get; set; }
    }
}

/*
 * One note-detail row: access key, number, series, note date, contingency flag, reason, status
 * text and product type.
 */
using System;

namespace Client.Common.External.Model
{
    public class NotaDetalheRetorno
    {
        public string Chave { get; set; }
        public bool Contingencia { get; set; }
        /// <summary>
        /// Unlike DataNota, the authorization, cancellation and inutilization dates are strings, so
        /// no date parsing or validation happens on them.
        /// </summary>
        public string DataAutorizacao { get; set; }
        public string DataCancelamento { get; set; }
        public string DataInutilizacao { get; set; }
        public DateTime DataNota { get; set; }
        public long IdNota { get; set; }
        public string Motivo { get; set; }
        public long Nota { get; set; }
        public string ProtocoloAutorizacao { get; set; }
        public string ProtocoloCancelamento { get; set; }
        public string ProtocoloInutilizacao { get; set; }
        public string Serie { get; set; }
        public string StatusMID { get; set; }
        public int TipoProduto { get; set; }
    }
}

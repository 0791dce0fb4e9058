/*
 * Resposta XML element with card bin, last digits, holder, issuer, installments, authorization
 * code, status, message and a code/value parameter pair. Every field is text except IdFila and
 * IdPagamento, which XmlSerializer parses as integers. A missing element leaves 0, and non-numeric
 * text makes Deserialize throw InvalidOperationException.
 */
using System;
using System.Xml.Serialization;

namespace Client.Common.Models.IntegradorFiscal
{
    [Serializable]
    [XmlType("Resposta")]
    public class RespostaVFPe
    {
        [XmlElement("Bin")]
        public string Bin { get; set; }

        [XmlElement("CodigoAutorizacao")]
        public string CodigoAutorizacao { get; set; }

        [XmlElement("CodigoParametro")]
        public string CodigoParametro { get; set; }

        [XmlElement("DataExpiracao")]
        public string DataExpiracao { get; set; }

        [XmlElement("DonoCartao")]
        public string DonoCartao { get; set; }

        /// <summary>
        /// Stored as int, while EnviarStatusPagamentoEntity and RespostaFiscalEntity keep IdFila as
        /// long. Copying to them widens implicitly, but copying back needs a cast.
        /// </summary>
        [XmlElement("IdFila")]
        public int IdFila { get; set; }

        [XmlElement("IdPagamento")]
        public int IdPagamento { get; set; }

        [XmlElement("InstituicaoFinanceira")]
        public string InstituicaoFinanceira { get; set; }

        [XmlElement("Mensagem")]
        public string Mensagem { get; set; }

        [XmlElement("Parcelas")]
        public string Parcelas { get; set; }

        [XmlElement("StatusPagamento")]
        public string StatusPagamento { get; set; }

        [XmlElement("Tipo")]
        public string Tipo { get; set; }

        [XmlElement("UltimosQuatroDigitos")]
        public string UltimosQuatroDigitos { get; set; }

        [XmlElement("ValorParametro")]
        public string ValorParametro { get; set; }
    }
}

/*
 * Maps dbo.ConciliacaoPendente rows, where each record has a CNPJ, a protocol, LxStatus and
 * TipoConciliacao ints, two dates, and the large text fields DadosConciliacaoFinanceira and
 * Retorno.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.AccessControl;

namespace Client.VALNENEX.Domains
{
    [Table("ConciliacaoPendente", Schema = "dbo")]
    public class ConciliacaoPendente
    {
        [Column("Cnpj", Order = 1)]
        [MaxLength(14)]
        public string Cnpj { get; set; }

        [Column("DadosConciliacaoFinanceira", Order = 3)]
        [MaxLength(99999999)]
        public string DadosConciliacaoFinanceira { get; set; }

        /// <summary>
        /// Data and DataLimite are non-nullable DateTime columns, so a value that is never assigned
        /// holds DateTime.MinValue.
        /// </summary>
        [Column("Data", Order = 5)]
        public DateTime Data { get; set; }

        [Column("DataLimite", Order = 6)]
        public DateTime DataLimite { get; set; }

        /// <summary>
        /// Identity key assigned by the database on insert, so it is left unset when adding and
        /// read back after saving.
        /// </summary>
        [Key]
        [Column("IdConciliacaoPendente", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int IdConciliacaoPendente { get; set; }

        [Column("LxStatus", Order = 4)]
        public int LxStatus { get; set; }

        [Column("Protocolo", Order = 2)]
        [MaxLength(50)]
        public string Protocolo { get; set; }

        [Column("Retorno", Order = 8)]
        [MaxLength(99999999)]
        public string Retorno { get; set; }

        [Column("TipoConciliacao", Order = 7)]
        public int TipoConciliacao { get; set; }

    }
}

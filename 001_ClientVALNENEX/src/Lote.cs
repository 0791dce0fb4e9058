/*
 * Maps dbo.Lote, an identity-keyed batch row carrying an int id_nota, the XML sent and received, a
 * required start date, an optional end date and a pending-cancellation flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("Lote", Schema = "dbo")]
    public class Lote
    {
        /// <summary>
        /// Non-nullable bool, so a new instance saves false until it is set.
        /// </summary>
        [Column("CancelamentoPendente", Order = 5)]
        public bool CancelamentoPendente { get; set; }

        [Column("data_fim", Order = 2)]
        public DateTime? data_fim { get; set; }

        [Column("data_inicio", Order = 1)]
        public DateTime data_inicio { get; set; }

        /// <summary>
        /// The database assigns this on insert, so it reads 0 before the row is saved.
        /// </summary>
        [Key]
        [Column("id_lote", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id_lote { get; set; }

        [Column("id_nota", Order = 6)]
        public int id_nota { get; set; }

        [Column("xmlEnvio", Order = 3)]
        [MaxLength(99999999)]
        public string xmlEnvio { get; set; }

        [Column("xmlRetorno", Order = 4)]
        [MaxLength(99999999)]
        public string xmlRetorno { get; set; }
    }
}

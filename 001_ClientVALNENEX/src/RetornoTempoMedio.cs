/*
 * Entity for dbo.RetornoTempoMedio with a database-generated id_nota and a required data
 * timestamp. It adds optional data_inicio and data_fim bounds next to the note identity fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Client.VALNENEX
{
    [Table("RetornoTempoMedio", Schema = "dbo")]
    public class RetornoTempoMedio
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("id_nota", Order = 0)]
        public int id_nota { get; set; }

        [Column("id_produto", Order = 1)]
        public int id_produto { get; set; }

        [Column("data", Order = 2)]
        public DateTime data { get; set; }

        [Column("situacao", Order = 3)]
        public int situacao { get; set; }

        [Column("cnpj", Order = 4)]
        [MaxLength(14)]
        public string? cnpj { get; set; }

        [Column("numero_nota", Order = 5)]
        public long numero_nota { get; set; }

        [Column("serie", Order = 6)]
        public int serie { get; set; }

        /// <summary>
        /// Both bounds are nullable, so a duration can only be derived when data_inicio and
        /// data_fim are both set, and the class itself computes none.
        /// </summary>
        [Column("data_inicio", Order = 7)]
        public DateTime? data_inicio { get; set; }

        [Column("data_fim", Order = 8)]
        public DateTime? data_fim { get; set; }
    }
}

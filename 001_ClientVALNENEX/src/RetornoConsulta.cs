/*
 * Entity for dbo.RetornoConsulta with a database-generated id_nota. Each row stores one
 * jsonretornoConsulta string next to the note number, serie, CNPJ and two timestamps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Client.VALNENEX
{
    [Table("RetornoConsulta", Schema = "dbo")]
    public class RetornoConsulta
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("id_nota", Order = 0)]
        public int id_nota { get; set; }

        [Column("id_produto", Order = 1)]
        public int id_produto { get; set; }

        [Column("data_solicitacao", Order = 2)]
        public DateTime data_solicitacao { get; set; }

        [Column("CNPJ", Order = 3)]
        [MaxLength(14)]
        public string? CNPJ { get; set; }

        [Column("numeroNota", Order = 4)]
        public long numeroNota { get; set; }

        [Column("serie", Order = 5)]
        public int serie { get; set; }

        /// <summary>
        /// Non-nullable but initialized with = null!, so it starts null and must be assigned before
        /// saving.
        /// </summary>
        [Column("jsonretornoConsulta", Order = 6)]
        [MaxLength(99999999)]
        public string jsonretornoConsulta { get; set; } = null!;

        /// <summary>
        /// Non-nullable, so it holds DateTime.MinValue if never set.
        /// </summary>
        [Column("data_alteracao", Order = 7)]
        public DateTime data_alteracao { get; set; }
    }
}

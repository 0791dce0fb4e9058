/*
 * Maps dbo.status_sefaz rows, each a status code with its description and three short text
 * columns: autorizacao, canc_inut and consulta.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("status_sefaz", Schema = "dbo")]
    public class Status_Sefaz
    {
        /// <summary>
        /// The key is the code string itself and is not generated, so it must be set before insert.
        /// Although it is typed as nullable, a key cannot be null when saved.
        /// </summary>
        [Key]
        [Column("cod_status_sefaz", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [MaxLength(10)]
        public string? cod_status_sefaz { get; set; }

        [Column("descr_status_sefaz", Order = 1)]
        [MaxLength(250)]
        public string descr_status_sefaz { get; set; }

        [Column("autorizacao", Order = 2)]
        [MaxLength(5)]
        public string autorizacao { get; set; }

        [Column("canc_inut", Order = 3)]
        [MaxLength(5)]
        public string canc_inut { get; set; }

        [Column("consulta", Order = 4)]
        [MaxLength(5)]
        public string consulta { get; set; }
    }
}

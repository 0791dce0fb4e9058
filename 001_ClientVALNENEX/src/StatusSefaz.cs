/*
 * Lookup entity for dbo.status_sefaz keyed by the string cod_status_sefaz, with a description
 * column and three short text columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("status_sefaz", Schema = "dbo")]
    public class StatusSefaz
    {
        /// <summary>
        /// With DatabaseGeneratedOption.None the database does not generate this key, so each row
        /// needs a caller-supplied code of at most 10 characters.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [MaxLength(10)]
        [Column("cod_status_sefaz", Order = 0)]
        public string cod_status_sefaz { get; set; } = null!;

        [Column("descr_status_sefaz", Order = 1)]
        [MaxLength(250)]
        public string descr_status_sefaz { get; set; } = null!;

        [Column("autorizacao", Order = 2)]
        [MaxLength(5)]
        public string autorizacao { get; set; } = null!;

        [Column("canc_inut", Order = 3)]
        [MaxLength(5)]
        public string canc_inut { get; set; } = null!;

        [Column("consulta", Order = 4)]
        [MaxLength(5)]
        public string consulta { get; set; } = null!;
    }
}

/*
 * Entity for dbo.notaProcessoIncompleto with a database-generated int key. Here numeroNota and
 * serie are stored as strings, unlike the long and int columns of NotasSolicitadas. Cnpj and
 * StatusDescricao are [NotMapped], so they exist only in memory and are never read from or written
 * to the table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Client.VALNENEX
{
    [Table("notaProcessoIncompleto", Schema = "dbo")]
    public class NotaProcessoIncompleto
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("id_nota", Order = 0)]
        public int id_nota { get; set; }

        [Column("id_produto", Order = 1)]
        public int id_produto { get; set; }

        [Column("data", Order = 2)]
        public DateTime data { get; set; }

        [Column("numeroNota", Order = 3)]
        [MaxLength(50)]
        public string numeroNota { get; set; } = null!;

        [Column("serie", Order = 4)]
        [MaxLength(10)]
        public string serie { get; set; } = null!;

        [Column("lx_status_nota", Order = 5)]
        public int lx_status_nota { get; set; }

        [Column("id_emit", Order = 6)]
        public int? id_emit { get; set; }

        [Column("tpAmb", Order = 7)]
        public int? tpAmb { get; set; }

        [Column("Controle_Retorno_PDV", Order = 8)]
        public int? Controle_Retorno_PDV { get; set; }

        [Column("URL_Autorizacao", Order = 9)]
        [MaxLength(100)]
        public string? URL_Autorizacao { get; set; }

        /// <summary>
        /// Declared before StatusSincronizacaoSAP but given Order 11, while that column has Order
        /// 10, so column position follows Order rather than declaration order.
        /// </summary>
        [Column("DataProximaConsulta", Order = 11)]
        public DateTime? DataProximaConsulta { get; set; }

        /// <summary>
        /// The initializer sets 0, which is also the default for an int.
        /// </summary>
        [Column("StatusSincronizacaoSAP", Order = 10)]
        public int StatusSincronizacaoSAP { get; set; } = 0;

        [Column("StatusOcorrenciaClient", Order = 12)]
        public bool StatusOcorrenciaClient { get; set; }

        [Column("serieSubs", Order = 13)]
        [MaxLength(10)]
        public string? serieSubs { get; set; }

        [Column("numeroNotaSubs", Order = 14)]
        [MaxLength(50)]
        public string? numeroNotaSubs { get; set; }

        /// <summary>
        /// MaxLength caps this column at 99999999 characters.
        /// </summary>
        [Column("xmlEnviado", Order = 15)]
        [MaxLength(99999999)]
        public string? xmlEnviado { get; set; }

        [Column("DataInclusao", Order = 16)]
        public DateTime? DataInclusao { get; set; }

        [NotMapped]
        public string? Cnpj { get; set; }

        [NotMapped]
        public string? StatusDescricao { get; set; }
    }
}

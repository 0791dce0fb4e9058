/*
 * Entity for dbo.notassolicitadas keyed by a database-generated id_nota. data_solicitacao is
 * required, data_finalizacao and erro are nullable, and numeroNota and serie are numeric.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("notassolicitadas", Schema = "dbo")]
    public class NotasSolicitadas
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("id_nota", Order = 0)]
        public int id_nota { get; set; }

        [Column("id_produto", Order = 1)]
        public int id_produto { get; set; }

        [Column("data_solicitacao", Order = 2)]
        public DateTime data_solicitacao { get; set; }

        /// <summary>
        /// A nullable DateTime, so a row can be saved without it, whereas data_solicitacao always
        /// gets written.
        /// </summary>
        [Column("data_finalizacao", Order = 3)]
        public DateTime? data_finalizacao { get; set; }

        [Column("erro", Order = 4)]
        [MaxLength(200)]
        public string? erro { get; set; }

        [Column("cnpj", Order = 5)]
        [MaxLength(14)]
        public string? cnpj { get; set; }

        [Column("numeroNota", Order = 6)]
        public long numeroNota { get; set; }

        [Column("serie", Order = 7)]
        public int serie { get; set; }

        [Column("chaveNFCe", Order = 8)]
        [MaxLength(44)]
        public string? chaveNFCe { get; set; }

        /// <summary>
        /// Stored as a string of at most 20 characters rather than as a number or TimeSpan.
        /// </summary>
        [Column("Tempo_Processamento", Order = 9)]
        [MaxLength(20)]
        public string? Tempo_Processamento { get; set; }
    }
}

/*
 * Maps dbo.comunicacoesHist rows that record a communication: its type, start and return times,
 * success byte, note count and error text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Client.VALNENEX
{
    [Table("comunicacoesHist", Schema = "dbo")]
    public class ComunicacoesHist
    {
        [Column("data", Order = 2)]
        public DateTime data { get; set; }

        /// <summary>
        /// dataRetorno is nullable, so a row can be saved with no return time.
        /// </summary>
        [Column("dataRetorno", Order = 3)]
        public DateTime? dataRetorno { get; set; }

        [Column("erro", Order = 6)]
        [MaxLength(99999999)]
        public string? erro { get; set; }

        [Key]
        [Column("Id_comunicacoesHist", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_comunicacoesHist { get; set; }

        [Column("qtdeNotas", Order = 5)]
        [Precision(19)]
        public int qtdeNotas { get; set; }

        [Column("sucesso", Order = 4)]
        public byte sucesso { get; set; }

        [Column("tipoComunicacao", Order = 1)]
        [MaxLength(60)]
        public string? tipoComunicacao { get; set; }

        /// <summary>
        /// New rows start with sucesso = 1 and qtdeNotas = 0. An object initializer runs after this
        /// constructor, so any values given there replace these defaults.
        /// </summary>
        public ComunicacoesHist()
        {
            sucesso = 1;
            qtdeNotas = 0;
        }
    }
}

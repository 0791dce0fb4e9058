/*
 * Maps dbo.comunicacoes rows, each describing a URL endpoint with its order and its inactive and
 * in-use byte flags. Each row also holds server and processing type codes, an optional token, and
 * timestamps for the offline period, the exit from blocking and the last authentication.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("comunicacoes", Schema = "dbo")]
    public class Comunicacoes
    {
        [Column("dataoffline", Order = 6)]
        public DateTime? dataoffline { get; set; }

        [Column("DataSaidaBloqueio", Order = 10)]
        public DateTime? DataSaidaBloqueio { get; set; }

        [Column("DataUltimaAutenticacao", Order = 11)]
        public DateTime? DataUltimaAutenticacao { get; set; }

        [Column("Em_Uso", Order = 4)]
        public byte Em_Uso { get; set; }

        /// <summary>
        /// Unlike the other keys in these entities, Id_comunicacoes carries no DatabaseGenerated
        /// attribute, so how its value is generated follows Entity Framework conventions.
        /// </summary>
        [Key]
        [Column("Id_comunicacoes", Order = 0)]
        public int Id_comunicacoes { get; set; }

        [Column("inativo", Order = 2)]
        public byte inativo { get; set; }

        [Column("Indica_PDE", Order = 5)]
        public int Indica_PDE { get; set; }

        [Column("ordem", Order = 3)]
        public int ordem { get; set; }

        [Column("TipoProcessamento", Order = 8)]
        public int TipoProcessamento { get; set; }

        [Column("TipoServidor", Order = 7)]
        public int TipoServidor { get; set; }

        [Column("token_autenticacao", Order = 9)]
        [MaxLength(1000)]
        public string? token_autenticacao { get; set; }

        /// <summary>
        /// URL is the only non-nullable string here, and it is limited to 100 characters.
        /// </summary>
        [Column("URL", Order = 1)]
        [MaxLength(100)]
        public string URL { get; set; }
    }
}

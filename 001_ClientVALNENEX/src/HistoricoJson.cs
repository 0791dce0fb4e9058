/*
 * Maps dbo.historicoJson, which repeats every column of JsonTable with the same names and lengths,
 * each Order raised by one. Id_json becomes a plain int column here, and ID_historicoJson takes
 * over as the identity key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("historicoJson", Schema = "dbo")]
    public class HistoricoJson
    {
        [Column("API", Order = 4)]
        [MaxLength(50)]
        public string API { get; set; }

        /// <summary>
        /// Capped at 44 characters, the same as chave_Autorizacao in JsonTable.
        /// </summary>
        [Column("chave_Autorizacao", Order = 14)]
        [MaxLength(44)]
        public string chave_Autorizacao { get; set; }

        [Column("data", Order = 3)]
        public DateTime? data { get; set; }

        [Key]
        [Column("ID_historicoJson", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID_historicoJson { get; set; }

        /// <summary>
        /// Non-nullable and not generated, so the caller must set it, and an unset value saves as
        /// 0.
        /// </summary>
        [Column("Id_json", Order = 1)]
        public int Id_json { get; set; }

        [Column("jsonRecebido", Order = 2)]
        [MaxLength(99999999)]
        public string jsonRecebido { get; set; }

        [Column("nCFe_SAT", Order = 12)]
        [MaxLength(10)]
        public string nCFe_SAT { get; set; }

        /// <summary>
        /// numeroNota and serie are stored as text, unlike the numeric NumeroNota and Serie of
        /// IntegracaoSap.
        /// </summary>
        [Column("numeroNota", Order = 5)]
        [MaxLength(50)]
        public string numeroNota { get; set; }

        [Column("protocolo", Order = 11)]
        [MaxLength(50)]
        public string protocolo { get; set; }

        [Column("retornoSAT", Order = 8)]
        [MaxLength(99999999)]
        public string retornoSAT { get; set; }

        [Column("serie", Order = 6)]
        [MaxLength(10)]
        public string serie { get; set; }

        [Column("Session", Order = 7)]
        public int? Session { get; set; }

        [Column("status", Order = 9)]
        [MaxLength(1)]
        public string status { get; set; }

        [Column("URL_Autorizacao", Order = 13)]
        [MaxLength(99999999)]
        public string URL_Autorizacao { get; set; }

        [Column("xmlSAT", Order = 10)]
        [MaxLength(99999999)]
        public string xmlSAT { get; set; }
    }
}

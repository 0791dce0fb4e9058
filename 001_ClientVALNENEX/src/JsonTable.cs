/*
 * Maps dbo.json, whose identity-keyed rows hold a received JSON string along with note number and
 * series as text. Each row also stores the API name, a session, SAT return text and XML, a
 * one-character status, a protocol, a CFe number, and an authorization key and URL.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("json", Schema = "dbo")]
    public class JsonTable
    {
        [Column("API", Order = 3)]
        [MaxLength(50)]
        public string API { get; set; }

        [Column("chave_Autorizacao", Order = 13)]
        [MaxLength(44)]
        public string chave_Autorizacao { get; set; }

        [Column("data", Order = 2)]
        public DateTime? data { get; set; }

        /// <summary>
        /// The database assigns this on insert. HistoricoJson has a plain int column with the same
        /// name, under its own separate key.
        /// </summary>
        [Key]
        [Column("Id_json", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_json { get; set; }

        [Column("jsonRecebido", Order = 1)]
        [MaxLength(99999999)]
        public string jsonRecebido { get; set; }

        [Column("nCFe_SAT", Order = 11)]
        [MaxLength(10)]
        public string nCFe_SAT { get; set; }

        [Column("numeroNota", Order = 4)]
        [MaxLength(50)]
        public string numeroNota { get; set; }

        [Column("protocolo", Order = 10)]
        [MaxLength(50)]
        public string protocolo { get; set; }

        [Column("retornoSAT", Order = 7)]
        [MaxLength(99999999)]
        public string retornoSAT { get; set; }

        [Column("serie", Order = 5)]
        [MaxLength(10)]
        public string serie { get; set; }

        /// <summary>
        /// The only numeric column besides the key, and nullable, so a row can be saved without a
        /// session.
        /// </summary>
        [Column("Session", Order = 6)]
        public int? Session { get; set; }

        [Column("status", Order = 8)]
        [MaxLength(1)]
        public string status { get; set; }

        [Column("URL_Autorizacao", Order = 12)]
        [MaxLength(99999999)]
        public string URL_Autorizacao { get; set; }

        [Column("xmlSAT", Order = 9)]
        [MaxLength(99999999)]
        public string xmlSAT { get; set; }
    }
}

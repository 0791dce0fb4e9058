/*
 * Maps dbo.autorizacoesPendentes rows, each pairing a product id with an XML document, its dates,
 * note number and series, and the returns and status codes that follow it. Nullable types mark the
 * optional columns, while xml, data, dataLimite and the integer statuses always need a value. Two
 * NotMapped properties carry extra text only while the object is in memory.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("autorizacoesPendentes", Schema = "dbo")]
    public class AutorizacoesPendentes
    {
        [Column("Consulta_Status", Order = 12)]
        public short? Consulta_Status { get; set; }

        [Column("data", Order = 3)]
        public DateTime data { get; set; }

        [Column("dataLimite", Order = 4)]
        public DateTime dataLimite { get; set; }

        [Column("DataProximaConsulta", Order = 17)]
        public DateTime? DataProximaConsulta { get; set; }

        [Column("email_SAT", Order = 14)]
        [MaxLength(100)]
        public string? email_SAT { get; set; }

        /// <summary>
        /// The property name EmailNfce differs from its column name email_nfce, so LINQ queries use
        /// EmailNfce while SQL sees email_nfce.
        /// </summary>
        [Column("email_nfce", Order = 20)]
        [MaxLength(100)]
        public string? EmailNfce { get; set; }

        [Column("Evento_XML", Order = 11)]
        [MaxLength(1)]
        public string? Evento_XML { get; set; }

        [Key]
        [Column("Id_autorizacao", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_autorizacao { get; set; }

        [Column("Id_emit", Order = 9)]
        public int? Id_emit { get; set; }

        [Column("Id_produto", Order = 1)]
        public int Id_produto { get; set; }

        /// <summary>
        /// json_canc_inut shares the 99999999-character bound with retorno, retorno_SAT and xml,
        /// which leaves room for large JSON or XML text.
        /// </summary>
        [Column("json_canc_inut", Order = 10)]
        [MaxLength(99999999)]
        public string? json_canc_inut { get; set; }

        [Column("Lx_status", Order = 8)]
        public int Lx_status { get; set; }

        [Column("numeroNota", Order = 5)]
        [MaxLength(50)]
        public string? numeroNota { get; set; }

        [Column("Permite_Inutilizar_Contingencia", Order = 15)]
        public byte Permite_Inutilizar_Contingencia { get; set; }

        [Column("retorno", Order = 7)]
        [MaxLength(99999999)]
        public string? retorno { get; set; }

        [Column("retorno_SAT", Order = 13)]
        [MaxLength(99999999)]
        public string? retorno_SAT { get; set; }

        [Column("serie", Order = 6)]
        [MaxLength(10)]
        public string? serie { get; set; }

        [Column("StatusOcorrenciaClient", Order = 19)]
        public bool StatusOcorrenciaClient { get; set; }

        [Column("StatusSincronizacaoSAP", Order = 18)]
        public int StatusSincronizacaoSAP { get; set; }

        [Column("URL_Autorizacao", Order = 16)]
        [MaxLength(100)]
        public string? URL_Autorizacao { get; set; }

        [Column("xml", Order = 2)]
        [MaxLength(99999999)]
        public string xml { get; set; }

        /// <summary>
        /// Cnpj and StatusDescricao are NotMapped, so setting them never reaches the database and
        /// they read null on every row freshly loaded from it.
        /// </summary>
        [NotMapped]
        public string? Cnpj { get; set; }

        [NotMapped]
        public String? StatusDescricao { get; set; }
    }
}

/*
 * Entity for dbo.RetornoAutorizacoes keyed by a database-generated id_nota. Each row holds the
 * sent XML, several JSON reply strings, status fields and timestamps for one note. xml_enviado is
 * the only string declared non-nullable, and most text columns share the MaxLength of 99999999.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Client.VALNENEX
{
    [Table("RetornoAutorizacoes", Schema = "dbo")]
    public class RetornoAutorizacoes
    {
        /// <summary>
        /// Property initializers run before this body, so CodStatus goes from null (its = null!
        /// initializer) to "" here. A new instance therefore starts with an empty CodStatus while
        /// the JSON columns stay null.
        /// </summary>
        public RetornoAutorizacoes()
        {
            CodStatus = "";
            ConsultaExternaSincronizada = 0;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("id_nota", Order = 0)]
        public int id_nota { get; set; }

        [Column("id_produto", Order = 1)]
        public int id_produto { get; set; }

        [Column("data_solicitacao", Order = 2)]
        public DateTime data_solicitacao { get; set; }

        [Column("situacao", Order = 3)]
        public int situacao { get; set; }

        [Column("cnpj", Order = 4)]
        [MaxLength(14)]
        public string? cnpj { get; set; }

        [Column("numeroNota", Order = 5)]
        public long numeroNota { get; set; }

        [Column("serie", Order = 6)]
        public int serie { get; set; }

        [Column("xml_enviado", Order = 7)]
        [MaxLength(99999999)]
        public string xml_enviado { get; set; } = null!;

        /// <summary>
        /// A string? with = null! still starts null, because the ! only hides the compiler warning.
        /// </summary>
        [Column("jsonretornoAutorizacao", Order = 8)]
        [MaxLength(99999999)]
        public string? jsonretornoAutorizacao { get; set; } = null!;

        [Column("jsonretornoCancelamento", Order = 9)]
        [MaxLength(99999999)]
        public string? jsonretornoCancelamento { get; set; } = null!;

        [Column("jsonretornoInutilizacao", Order = 10)]
        [MaxLength(99999999)]
        public string? jsonretornoInutilizacao { get; set; } = null!;

        [Column("jsonretornoConsulta", Order = 11)]
        [MaxLength(99999999)]
        public string? jsonretornoConsulta { get; set; } = null!;

        [Column("URL_Autorizacao", Order = 12)]
        [MaxLength(100)]
        public string? URL_Autorizacao { get; set; }

        /// <summary>
        /// MaxLength 5 limits this code text, and the constructor's "" fits within it.
        /// </summary>
        [Column("CodStatus", Order = 13)]
        [MaxLength(5)]
        public string? CodStatus { get; set; } = null!;

        [Column("ConsultaExterna", Order = 14)]
        public DateTime? ConsultaExterna { get; set; }

        [Column("ConsultaExternaSincronizada", Order = 15)]
        public byte ConsultaExternaSincronizada { get; set; }

        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue rather than null, unlike
        /// ConsultaExterna and ProximaConsulta.
        /// </summary>
        [Column("data_alteracao", Order = 16)]
        public DateTime data_alteracao { get; set; }

        [Column("AutorizadaIntegrador", Order = 17)]
        public bool AutorizadaIntegrador { get; set; }

        [Column("StatusSincronizacaoMID", Order = 18)]
        public int StatusSincronizacaoMID { get; set; }

        [Column("XmlEventoDistribuicao", Order = 19)]
        [MaxLength(99999999)]
        public string? XmlEventoDistribuicao { get; set; } = null!;

        [Column("retorno", Order = 20)]
        [MaxLength(99999999)]
        public string? retorno { get; set; }

        [Column("ProximaConsulta", Order = 21)]
        public DateTime? ProximaConsulta { get; set; }
    }
}

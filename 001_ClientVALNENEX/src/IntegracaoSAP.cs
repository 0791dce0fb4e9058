/*
 * Maps dbo.IntegracaoSAP, an identity-keyed row tied to a CNPJ and Id_produto. It holds two
 * parallel sets of XML, returned text and sync status: one for the note and one, with the Evento
 * or Ev suffix, for an event. A required start date and a nullable end date bracket the
 * processing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("IntegracaoSAP", Schema = "dbo")]
    public class IntegracaoSap
    {
        [Column("CNPJ", Order = 1)]
        [MaxLength(14)]
        public string CNPJ { get; set; }

        [Column("Cod_Status_Sefaz", Order = 14)]
        [MaxLength(10)]
        public string Cod_Status_Sefaz { get; set; }

        [Column("data_fim", Order = 5)]
        public DateTime? data_fim { get; set; }

        /// <summary>
        /// Non-nullable, so it saves DateTime.MinValue if never set, while data_fim stays null
        /// until assigned.
        /// </summary>
        [Column("data_inicio", Order = 4)]
        public DateTime data_inicio { get; set; }

        [Column("Id_produto", Order = 2)]
        public int Id_produto { get; set; }

        [Key]
        [Column("id_SAP", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id_SAP { get; set; }

        [Column("NumeroNota", Order = 9)]
        public long NumeroNota { get; set; }

        [Column("Retorno", Order = 7)]
        [MaxLength(99999999)]
        public string Retorno { get; set; }

        [Column("RetornoEvento", Order = 12)]
        [MaxLength(99999999)]
        public string RetornoEvento { get; set; }

        [Column("Serie", Order = 10)]
        public int Serie { get; set; }

        /// <summary>
        /// Both sync status ints are non-nullable and start at 0 on a new instance.
        /// </summary>
        [Column("StatusSincronizacaoSAP", Order = 8)]
        public int StatusSincronizacaoSAP { get; set; }

        [Column("StatusSincronizacaoSAPEv", Order = 13)]
        public int StatusSincronizacaoSAPEv { get; set; }

        [Column("Tipo_Processamento", Order = 3)]
        public int Tipo_Processamento { get; set; }

        [Column("xml", Order = 6)]
        [MaxLength(99999999)]
        public string xml { get; set; }

        [Column("xmlEvento", Order = 11)]
        [MaxLength(99999999)]
        public string xmlEvento { get; set; }
    }
}

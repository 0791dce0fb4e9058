/*
 * Maps one row of the dbo.dadosPagamentoCartao table for Entity Framework Core: an identity key,
 * the integer Id_requisicaoIntegrador, a request date and five short text fields. The properties
 * are declared alphabetically, and each Column Order sets the position EF Core gives the column
 * when it creates the table.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("dadosPagamentoCartao", Schema = "dbo")]
    public class DadosPagamentoCartao
    {
        [Column("ChaveAcessoValidador", Order = 7)]
        [MaxLength(50)]
        public string ChaveAcessoValidador { get; set; }

        [Column("CodigoAutorizacao", Order = 3)]
        [MaxLength(50)]
        public string CodigoAutorizacao { get; set; }

        [Column("CodigoPagamento", Order = 5)]
        [MaxLength(50)]
        public string CodigoPagamento { get; set; }

        /// <summary>
        /// Non-nullable, so a row built without setting it saves DateTime.MinValue rather than no
        /// date.
        /// </summary>
        [Column("DataRequisicao", Order = 2)]
        public DateTime DataRequisicao { get; set; }

        [Key]
        [Column("Id_dadosPagamentoCartao", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_dadosPagamentoCartao { get; set; }

        [Column("Id_requisicaoIntegrador", Order = 1)]
        public int Id_requisicaoIntegrador { get; set; }

        [Column("InstituicaoFinanceira", Order = 4)]
        [MaxLength(50)]
        public string InstituicaoFinanceira { get; set; }

        [Column("Tipo", Order = 6)]
        [MaxLength(20)]
        public string Tipo { get; set; }
    }
}

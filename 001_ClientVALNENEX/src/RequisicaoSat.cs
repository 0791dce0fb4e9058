/*
 * Entity for dbo.requisicaoSAT with a database-generated int key, four required string columns and
 * a required timestamp. valorTotalCFe and nroSessao are kept as strings of at most 30 characters
 * rather than as numbers.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Client.VALNENEX
{
    [Table("requisicaoSAT", Schema = "dbo")]
    public class RequisicaoSat
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("ID_requisicaoSAT", Order = 0)]
        public int ID_requisicaoSAT { get; set; }

        [Column("chaveNFe", Order = 1)]
        [MaxLength(150)]
        public string chaveNFe { get; set; } = null!;

        [Column("nroSerieSAT", Order = 2)]
        [MaxLength(50)]
        public string nroSerieSAT { get; set; } = null!;

        [Column("dataHoraRequisicao", Order = 3)]
        public DateTime dataHoraRequisicao { get; set; }

        [Column("valorTotalCFe", Order = 4)]
        [MaxLength(30)]
        public string valorTotalCFe { get; set; } = null!;

        [Column("nroSessao", Order = 5)]
        [MaxLength(30)]
        public string nroSessao { get; set; } = null!;
    }
}

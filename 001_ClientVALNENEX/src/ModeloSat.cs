/*
 * Entity mapped to dbo.modeloSAT with a byte primary key that the database generates. The
 * constructor gives Versao_SAT and Versao_layout starting values, and MaxLength caps each string
 * column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Client.VALNENEX
{
    [Table("modeloSAT", Schema = "dbo")]
    public class ModeloSat
    {
        /// <summary>
        /// New instances start with an empty Versao_SAT and a Versao_layout of "0.06", so a save
        /// that never sets these fields writes those values.
        /// </summary>
        public ModeloSat() {
            Versao_SAT = "";
            Versao_layout = "0.06";
        }
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("Id_modeloSAT", Order = 0)]
        public byte Id_modeloSAT { get; set; }

        [Column("Id_fabricante", Order = 1)]
        public byte Id_fabricante { get; set; }

        [Column("Nome_Modelo", Order = 2)]
        [MaxLength(10)]
        public string Nome_Modelo { get; set; }

        [Column("Versao_SAT", Order = 3)]
        [MaxLength(10)]
        public string Versao_SAT { get; set; }

        [Column("Versao_layout", Order = 4)]
        [MaxLength(10)]
        public string Versao_layout { get; set; }

        [Column("CNPJ_SH_Homol", Order = 5)]
        [MaxLength(14)]
        public string CNPJ_SH_Homol { get; set; }


        [Column("CNPJ_Fabricante_Homol", Order = 7)]
        [MaxLength(14)]
        public string CNPJ_Fabricante_Homol { get; set; }

        [Column("IE_Homol", Order = 8)]
        [MaxLength(14)]
        public string? IeHomologacao { get; set; }
    }
}

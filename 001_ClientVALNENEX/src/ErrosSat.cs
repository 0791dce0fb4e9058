/*
 * Maps dbo.erros_SAT, a lookup keyed by an error code that the application supplies. Each row
 * holds a description, an XML tag and a flag saying whether that error allows contingency.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("erros_SAT", Schema = "dbo")]
    public class ErrosSat
    {
        /// <summary>
        /// The key is not generated, so inserting a code that already exists fails on the primary
        /// key.
        /// </summary>
        [Key]
        [Column("codigo_erro", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int codigo_erro { get; set; }

        [Column("descricao", Order = 2)]
        [MaxLength(200)]
        public string descricao { get; set; }

        [Column("erro_permite_contingencia", Order = 3)]
        public bool erro_permite_contingencia { get; set; }

        [Column("tag_xml", Order = 1)]
        [MaxLength(10)]
        public string tag_xml { get; set; }
    }
}

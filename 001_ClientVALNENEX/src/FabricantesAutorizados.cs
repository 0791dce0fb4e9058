/*
 * Maps dbo.fabricantes_autorizados, one row per manufacturer. Each row has a byte key the
 * application assigns, a name, an Inativo byte, an Ordem byte, a Session int and a bool for
 * session persistence.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("fabricantes_autorizados", Schema = "dbo")]
    public class FabricantesAutorizados
    {
        /// <summary>
        /// A byte key limits the table to 256 distinct ids, 0 through 255.
        /// </summary>
        [Key]
        [Column("Id_fabricante", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public byte Id_fabricante { get; set; }

        [Column("Inativo", Order = 2)]
        public byte Inativo { get; set; }

        [Column("Nome_Fabricante", Order = 1)]
        [MaxLength(50)]
        public string Nome_Fabricante { get; set; }

        [Column("Ordem", Order = 3)]
        public byte Ordem { get; set; }

        [Column("Session", Order = 5)]
        public int Session { get; set; }

        [Column("usa_persistencia_sessao", Order = 4)]
        public bool usa_persistencia_sessao { get; set; }
    }
}

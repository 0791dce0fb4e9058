/*
 * Maps each row of dbo.administradoras to an object with a generated integer key, a CNPJ of at
 * most 14 characters and a name of at most 60 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("administradoras", Schema = "dbo")]
    public class Administradoras
    {
        [Column("CNPJ", Order = 1)]
        [MaxLength(14)]
        public string CNPJ { get; set; }

        [Key]
        [Column("ID_administradora", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID_administradora { get; set; }

        [Column("Nome", Order = 2)]
        [MaxLength(60)]
        public string Nome { get; set; }
    }
}

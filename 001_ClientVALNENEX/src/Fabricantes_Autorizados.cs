/*
 * Maps dbo.fabricantes_autorizados rows to an entity with a name, Inativo and Ordem bytes, a
 * session-persistence switch and a session number.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("fabricantes_autorizados", Schema = "dbo")]
    public class Fabricantes_Autorizados
    {
        /// <summary>
        /// DatabaseGeneratedOption.None means the caller must set the id before insert, and as a
        /// byte it ranges from 0 to 255.
        /// </summary>
        [Key]
        [Column("Id_fabricante", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public byte Id_fabricante { get; set; }

        [Column("Nome_Fabricante", Order = 1)]
        [MaxLength(50)]
        public string Nome_Fabricante { get; set; }

        [Column("Inativo", Order = 2)]
        public byte Inativo { get; set; }

        [Column("Ordem", Order = 3)]
        public byte Ordem { get; set; }

        [Column("usa_persistencia_sessao", Order = 4)]
        public Boolean usa_persistencia_sessao { get; set; }

        [Column("Session", Order = 5)]
        public int Session { get; set; }
    }
}

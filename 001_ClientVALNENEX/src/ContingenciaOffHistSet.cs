/*
 * Maps dbo.contingenciaOffHistSet rows that pair a sale XML with its return XML, along with the
 * contingency, sending and limit timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("contingenciaOffHistSet", Schema = "dbo")]
    public class ContingenciaOffHistSet
    {
        /// <summary>
        /// The three dates are non-nullable DateTime values, so each one is always saved; if left
        /// unset, it holds DateTime.MinValue.
        /// </summary>
        [Column("dataContingencia", Order = 2)]
        public DateTime dataContingencia { get; set; }

        [Column("dataEnvio", Order = 3)]
        public DateTime dataEnvio { get; set; }

        [Column("dataLimite", Order = 4)]
        public DateTime dataLimite { get; set; }

        [Key]
        [Column("Id_contingenciaOffHistSet", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_contingenciaOffHistSet { get; set; }

        /// <summary>
        /// Both XML columns are nullable and share the 99999999-character bound.
        /// </summary>
        [Column("xmlRetorno", Order = 5)]
        [MaxLength(99999999)]
        public string? xmlRetorno { get; set; }

        [Column("xmlVenda", Order = 1)]
        [MaxLength(99999999)]
        public string? xmlVenda { get; set; }
    }
}

/*
 * Maps dbo.Excesso, an identity-keyed row holding four nullable int values, each paired with a
 * nullable date column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("Excesso", Schema = "dbo")]
    public class Excesso
    {
        /// <summary>
        /// Only Guarda gets a starting value, so a new instance saves 0 there while Contingecia,
        /// ProcessoIncompleto and IntegracaoSAP stay null. EF Core replaces the 0 with the stored
        /// value when it loads a row.
        /// </summary>
        public Excesso()
        {
            Guarda = 0;
        }

        /// <summary>
        /// The column name is used exactly as spelled here, so raw queries must match it.
        /// </summary>
        [Column("Contingecia", Order = 1)]
        public int? Contingecia { get; set; }

        [Column("DataContingencia", Order = 2)]
        public DateTime? DataContingencia { get; set; }

        [Column("DataGuarda", Order = 4)]
        public DateTime? DataGuarda { get; set; }

        [Column("DataIntegracaoSAP", Order = 8)]
        public DateTime? DataIntegracaoSAP { get; set; }

        [Column("DataProcessoIncompleto", Order = 6)]
        public DateTime? DataProcessoIncompleto { get; set; }

        [Column("Guarda", Order = 3)]
        public int? Guarda { get; set; }

        [Key]
        [Column("id_Excesso", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id_Excesso { get; set; }

        [Column("IntegracaoSAP", Order = 7)]
        public int? IntegracaoSAP { get; set; }

        [Column("ProcessoIncompleto", Order = 5)]
        public int? ProcessoIncompleto { get; set; }
    }
}

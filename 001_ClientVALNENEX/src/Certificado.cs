/*
 * Maps one row of dbo.Certificado to an entity with capped string columns; the Order values, not
 * the order of the properties in the class, set the column positions.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("Certificado", Schema = "dbo")]
    public class Certificado
    {
        [Column("Chave", Order = 5)]
        [MaxLength(1000)]
        public string Chave { get; set; }

        [Column("CnpjRaiz", Order = 1)]
        [MaxLength(14)]
        public string CNPJRaiz { get; set; }

        [Column("Conteudo", Order = 3)]
        [MaxLength(1000)]
        public string Conteudo { get; set; }

        /// <summary>
        /// Key at column position 0; as an int key without DatabaseGenerated, EF Core treats it as
        /// generated by the store on insert.
        /// </summary>
        [Key]
        [Column("IdCertificado", Order = 0)]
        public int IdCertificado { get; set; }

        [Column("NumeroSerie", Order = 2)]
        [MaxLength(50)]
        public string NumeroSerie { get; set; }

        [Column("Senha", Order = 4)]
        [MaxLength(1000)]
        public string Senha { get; set; }

        [Column("Vetor", Order = 6)]
        [MaxLength(1000)]
        public string Vetor { get; set; }
    }
}

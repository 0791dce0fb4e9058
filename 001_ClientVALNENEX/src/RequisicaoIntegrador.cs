/*
 * Entity for dbo.requisicaoIntegrador with a database-generated key. It holds the XmlEnvio and
 * XmlRecebido payloads, the DataEnvio time and a nullable DataRecebimento, plus Etapa and Status
 * codes. ID_parent, Id_json and Id_nota are nullable ints with no navigation or foreign-key
 * attributes declared on them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("requisicaoIntegrador", Schema = "dbo")]
    public class RequisicaoIntegrador
    {
        /// <summary>
        /// Sets SincronizadoMID to 0 explicitly, the same value a byte gets by default.
        /// </summary>
        public RequisicaoIntegrador()
        {
            SincronizadoMID = 0;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Column("Id_requisicaoIntegrador", Order = 0)]
        public int Id_requisicaoIntegrador { get; set; }

        [Column("Identificador", Order = 1)]
        [MaxLength(50)]
        public string? Identificador { get; set; }

        [Column("Cnpj", Order = 2)]
        [MaxLength(14)]
        public string? Cnpj { get; set; }

        /// <summary>
        /// NSU is a nullable long, so a row can omit it.
        /// </summary>
        [Column("NSU", Order = 3)]
        public long? NSU { get; set; }

        /// <summary>
        /// The same MaxLength of 99999999 applies to both XML columns.
        /// </summary>
        [Column("XmlEnvio", Order = 4)]
        [MaxLength(99999999)]
        public string? XmlEnvio { get; set; }

        [Column("XmlRecebido", Order = 5)]
        [MaxLength(99999999)]
        public string? XmlRecebido { get; set; }

        [Column("Metodo", Order = 6)]
        [MaxLength(100)]
        public string? Metodo { get; set; }

        [Column("Componente", Order = 7)]
        [MaxLength(50)]
        public string? Componente { get; set; }

        [Column("DataEnvio", Order = 8)]
        public DateTime DataEnvio { get; set; }

        [Column("DataRecebimento", Order = 9)]
        public DateTime? DataRecebimento { get; set; }

        [Column("Etapa", Order = 10)]
        public int Etapa { get; set; }

        [Column("Status", Order = 11)]
        public int Status { get; set; }

        /// <summary>
        /// Given Order 13 although declared before SincronizadoMID at Order 12, because Order
        /// rather than declaration sets column position.
        /// </summary>
        [Column("ID_parent", Order = 13)]
        public int? ID_parent { get; set; }

        [Column("SincronizadoMID", Order = 12)]
        public byte SincronizadoMID { get; set; }

        [Column("Id_json", Order = 14)]
        public int? Id_json { get; set; }

        [Column("Id_nota", Order = 15)]
        public int? Id_nota { get; set; }
    }
}

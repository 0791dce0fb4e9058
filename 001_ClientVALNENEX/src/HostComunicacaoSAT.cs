/*
 * Maps dbo.hostComunicacaoSAT, where each identity-keyed row names a URL and a SAT serial number,
 * with an integer priority, a stabilization time and error tracking.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("hostComunicacaoSAT", Schema = "dbo")]
    public class HostComunicacaoSat
    {
        [Column("DataUltimoErro", Order = 5)]
        public DateTime? DataUltimoErro { get; set; }

        [Key]
        [Column("ID_hostComunicacaoSAT", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID_hostComunicacaoSAT { get; set; }

        [Column("nroSerieSAT", Order = 2)]
        [MaxLength(50)]
        public string nroSerieSAT { get; set; }

        /// <summary>
        /// A required bool paired with the nullable DataUltimoErro, so a row can record that an
        /// error happened without giving a date.
        /// </summary>
        [Column("OcorreuErro", Order = 6)]
        public bool OcorreuErro { get; set; }

        [Column("prioridade", Order = 1)]
        public int prioridade { get; set; }

        [Column("tempoEstabilizacao", Order = 4)]
        public int tempoEstabilizacao { get; set; }

        [Column("url", Order = 3)]
        [MaxLength(50)]
        public string url { get; set; }
    }
}

/*
 * Maps dbo.emissorPrincipal, whose key the application assigns itself, and wraps the byte flag
 * column in bool accessors.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("emissorPrincipal", Schema = "dbo")]
    public class EmissorPrincipal
    {
        [Column("CNPJ", Order = 1)]
        [MaxLength(14)]
        public string CNPJ { get; set; }

        [Key]
        [Column("Id_emissorPrincipal", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id_emissorPrincipal { get; set; }

        [Column("Indica_Acesso_Servidor", Order = 2)]
        public byte Indica_Acesso_Servidor { get; set; }

        /// <summary>
        /// Any nonzero byte reads as true, so a stored 2 gives true, and writing that back through
        /// SetIndicaAcessoServidor stores 1.
        /// </summary>
        public bool GetIndicaAcessoServidor()
        {
            return Convert.ToBoolean(Indica_Acesso_Servidor);
        }
        /// <summary>
        /// Writes only 0 or 1, whatever the column held before.
        /// </summary>
        public void SetIndicaAcessoServidor(bool indicaAcessoServidor)
        {
            Indica_Acesso_Servidor = (byte)(indicaAcessoServidor ? 1 : 0);
        }
    }
}

/*
 * Maps dbo.autenticacao rows holding credentials, optional proxy settings and key material, and
 * adds in-memory state flags that Entity Framework ignores. The constructor starts Proxy_Utiliza
 * at 0. Dispose clears part of the in-memory state without touching any mapped column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Client.VALNENEX
{
    [Table("autenticacao", Schema = "dbo")]
    public class Autenticacao : IDisposable
    {
        /// <summary>
        /// These backing fields serve the NotMapped properties below, so their values live only in
        /// memory and are lost when the row is reloaded.
        /// </summary>
        private bool _Autenticado;
        private string _descErro;
        private bool _Erro;
        private List<Dictionary<string, string>>? _InformacoesAutenticacao;
        private bool _OffLine;

        public Autenticacao()
        {
            Proxy_Utiliza = 0;
        }

        [Column("applicationId", Order = 3)]
        [MaxLength(60)]
        public string applicationId { get; set; }

        /// <summary>
        /// A bare MaxLength with no length leaves the column unbounded, which SQL Server stores as
        /// nvarchar(max); PublicKey uses the same form.
        /// </summary>
        [Column("AuthenticationPayload", Order = 12)]
        [MaxLength]
        public string? AuthenticationPayload { get; set; }

        [Key]
        [Column("Id_autenticacao", Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id_autenticacao { get; set; }

        [Column("Identificacaodigital", Order = 10)]
        [MaxLength(10)]
        public string? Identificacaodigital { get; set; }

        [Column("Password", Order = 2)]
        [MaxLength(200)]
        public string Password { get; set; }

        [Column("Proxy_Dominio_Usuario", Order = 7)]
        [MaxLength(100)]
        public string? Proxy_Dominio_Usuario { get; set; }

        [Column("Proxy_Porta", Order = 6)]
        public int? Proxy_Porta { get; set; }

        [Column("Proxy_Senha_Usuario", Order = 8)]
        [MaxLength(100)]
        public string? Proxy_Senha_Usuario { get; set; }

        [Column("Proxy_Servidor", Order = 5)]
        [MaxLength(100)]
        public string? Proxy_Servidor { get; set; }

        [Column("Proxy_Usuario", Order = 9)]
        [MaxLength(100)]
        public string? Proxy_Usuario { get; set; }

        /// <summary>
        /// This is stored as a byte rather than a bool, and a new instance holds 0 until it is set.
        /// </summary>
        [Column("Proxy_Utiliza", Order = 4)]
        public byte Proxy_Utiliza { get; set; }

        [Column("PublicKey", Order = 11)]
        [MaxLength]
        public string? PublicKey { get; set; }

        [Column("UserName", Order = 1)]
        [MaxLength(60)]
        public string UserName { get; set; }

        [NotMapped]
        public bool Autenticado { get => _Autenticado; set => _Autenticado = value; }

        [NotMapped]
        public string DescErro { get => _descErro; set => _descErro = value; }

        /// <summary>
        /// Dispose resets only OffLine, Autenticado and InformacoesAutenticacao. Erro and DescErro
        /// keep their values, no mapped column changes, and InformacoesAutenticacao reads null
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            OffLine = false;
            Autenticado = false;
            InformacoesAutenticacao = null;
        }

        [NotMapped]
        public bool Erro { get => _Erro; set => _Erro = value; }

        /// <summary>
        /// The nullable backing field is exposed through a non-nullable type, so callers can still
        /// get null before it is assigned or after Dispose.
        /// </summary>
        [NotMapped]
        public List<Dictionary<string, string>> InformacoesAutenticacao { get => _InformacoesAutenticacao; set => _InformacoesAutenticacao = value; }

        [NotMapped]
        public bool OffLine { get => _OffLine; set => _OffLine = value; }
    }
}

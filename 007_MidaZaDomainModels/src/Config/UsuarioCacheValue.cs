/*
 * A CacheValueBase entry for one user. It holds identity and email strings, the stored
 * EncodePassword and PasswordSalt strings, arrays of Acesso and GrupoEcon, an Inativo flag and
 * validity dates.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class UsuarioCacheValue : CacheValueBase
    {
        public Acesso[] Acessos { get; set; }

        public DateTime DataExpiraSenha { get; set; }

        public string Email { get; set; }

        public string EncodePassword { get; set; }

        public GrupoEcon[] GrupoEcon { get; set; }

        public string Id { get; set; }

        public bool Inativo { get; set; }

        public string NomeUsuario { get; set; }

        public string PasswordSalt { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays null and can be told apart from an explicit false.
        /// </summary>
        public bool? UseNewAuthentication { get; set; }

        public DateTime VigenciaFinal { get; set; }

        public DateTime VigenciaInicial { get; set; }
    }
}

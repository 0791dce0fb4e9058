/*
 * Carries a certificate's raw bytes with its password, serial number, responsible person, email,
 * validity window and inactive flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class Certificado
    {
        public byte[] Conteudo { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// FinalValidade and InicioValidade are plain DateTime values, and nothing here checks
        /// their order.
        /// </summary>
        public DateTime FinalValidade { get; set; }
        public bool Inativo { get; set; }
        public DateTime InicioValidade { get; set; }
        public string NumeroSerie { get; set; }
        public string Responsavel { get; set; }
        public string Senha { get; set; }
    }
}

/*
 * Describes a company: tax identifiers, registrations, names and logo bytes, the nested Contato
 * and Endereco objects, and a collection of ResponsavelLegal entries.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class Empresa
    {
        public string CNAE { get; set; }
        public string CNPJCPF { get; set; }
        public string CNPJFaturamento { get; set; }
        public string CNPJMatriz { get; set; }
        public int CodigoRegimeTributario { get; set; }
        public Contato Contato { get; set; }
        public Endereco Endereco { get; set; }
        public string GrupoEconomico { get; set; }
        /// <summary>
        /// IdSolucao is nullable, so a missing value differs from zero. CodigoRegimeTributario and
        /// Tipo are plain ints that default to 0.
        /// </summary>
        public int? IdSolucao { get; set; }
        public string InscricaoEstadual { get; set; }
        public string InscricaoMunicipal { get; set; }
        public byte[] Logo { get; set; }
        public string NomeFantasia { get; set; }
        public string RazaoSocialNome { get; set; }
        /// <summary>
        /// This collection is not initialised here, so it stays null until assigned.
        /// </summary>
        public ICollection<ResponsavelLegal> ResponsavelLegal { get; set; }
        public int Tipo { get; set; }
    }
}

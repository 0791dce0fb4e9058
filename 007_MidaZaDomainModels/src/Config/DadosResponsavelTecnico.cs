/*
 * Holds four contact strings, CnpjCpf, Contato, Email and Fone, with no logic. It is the type of
 * SolucaoCacheValue.ResponsavelTecnico.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Config
{
    [ExcludeFromCodeCoverage]
    public class DadosResponsavelTecnico
    {
        public string CnpjCpf { get; set; }

        public string Contato { get; set; }

        public string Email { get; set; }

        public string Fone { get; set; }
    }
}

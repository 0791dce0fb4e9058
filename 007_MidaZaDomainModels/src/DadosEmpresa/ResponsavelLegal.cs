/*
 * Legal representative entry with name, email and phone strings, collected by
 * Empresa.ResponsavelLegal.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class ResponsavelLegal
    {
        public string Email { get; set; }
        public string Nome { get; set; }
        public string Telefone { get; set; }
    }
}

/*
 * Company contact details held as area code, email and phone strings, in the same shape as the
 * Config Contato.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class Contato
    {
        public string CodigoArea { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
    }
}

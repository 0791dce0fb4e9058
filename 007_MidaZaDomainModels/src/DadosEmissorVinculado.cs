/*
 * Holds a linked issuer's Cnpj, NomeFantasia and integer TipoFilial.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class DadosEmissorVinculado
    {
        public string Cnpj { get; set; }
        public string NomeFantasia { get; set; }
        public int TipoFilial { get; set; }
    }
}

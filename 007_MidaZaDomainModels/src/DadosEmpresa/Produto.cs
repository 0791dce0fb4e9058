/*
 * Product reference that carries only an integer Id, which defaults to 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.DadosEmpresa
{
    [ExcludeFromCodeCoverage]
    public class Produto
    {
        public int Id { get; set; }
    }
}

/*
 * Base request carrying a Cnpj and an integer SolutionId.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    [ExcludeFromCodeCoverage]
    public class RequestBase
    {
        public string Cnpj { get; set; }
        public int SolutionId { get; set; }
    }
}

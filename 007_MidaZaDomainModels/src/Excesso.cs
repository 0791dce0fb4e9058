using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    /// <summary>
    /// A document over the issuer's limits, reported back to the point of sale.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Excesso
    {
    }
}

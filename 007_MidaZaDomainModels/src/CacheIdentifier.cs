using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Identifies a cache instance.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CacheIdentifier
    {
    }
}

using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    /// <summary>
    /// Base of the consolidated document records.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EntityIdentity
    {
    }
}

/*
 * Adds no members and carries only what EntityIdentity provides.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Queue.DataConsolidationPayload
{
    [ExcludeFromCodeCoverage]
    public class NotaCartaCorrecao : EntityIdentity
    {
    }
}

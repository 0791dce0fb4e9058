using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao.Entities;

/// <summary>
/// Origin of the fuel of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class OrigCombPayload
{
    public int? cUFOrig { get; set; }
    public int? indImport { get; set; }
    public double? pOrig { get; set; }
}

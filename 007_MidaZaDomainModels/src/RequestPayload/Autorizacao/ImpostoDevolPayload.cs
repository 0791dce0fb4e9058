using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Tax returned with a returned item.
/// </summary>
[ExcludeFromCodeCoverage]
public class ImpostoDevolPayload
{
    public double? pDevol { get; set; }
    public double? vIPIDevol { get; set; }
}

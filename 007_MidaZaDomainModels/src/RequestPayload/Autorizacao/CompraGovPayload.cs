using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Purchase by a government body.
/// </summary>
[ExcludeFromCodeCoverage]
public class CompraGovPayload
{
    public double? PRedutor { get; set; }
    public string TpEnteGov { get; set; }
    public string tpOperGov { get; set; }
}

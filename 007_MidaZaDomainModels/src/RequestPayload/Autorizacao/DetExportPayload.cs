using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Export detail of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class DetExportPayload
{
    public string chNFe { get; set; }
    public string nDraw { get; set; }
    public string nRE { get; set; }
    public double? qExport { get; set; }
}

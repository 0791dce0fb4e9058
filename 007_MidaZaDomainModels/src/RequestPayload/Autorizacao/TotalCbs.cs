/*
 * Holds the document's CBS totals: the tax, the presumed credit, the credit under condition, the
 * returned tax and vDif, all optional doubles.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class TotalCbs
{
    public double? vCBS { get; set; }
    public double? vCredPres { get; set; }
    public double? vCredPresCondSus { get; set; }
    public double? vDevTrib { get; set; }
    public double? vDif { get; set; }
}

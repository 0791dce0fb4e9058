/*
 * Holds the document's IBS totals: the overall vIBS and the presumed-credit sums, with the state
 * and municipal breakdowns in TotalIbsUf and TotalIbsMun.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class TotalIbs
{
    public TotalIbsMun GIBSMun { get; set; }
    public TotalIbsUf GIBSUF { get; set; }
    public double? vCredPres { get; set; }
    public double? vCredPresCondSus { get; set; }
    public double? vIBS { get; set; }
}

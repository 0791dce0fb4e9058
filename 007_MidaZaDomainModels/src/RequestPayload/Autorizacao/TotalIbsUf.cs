/*
 * Holds the state IBS totals in the shape of TotalIbsMun: the returned tax, vDif and vIBSUF.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class TotalIbsUf
{
    public double? vDevTrib { get; set; }
    public double? vDif { get; set; }
    public double? vIBSUF { get; set; }
}

/*
 * Holds the aggregation code, the manufacture and expiry dates and the batch number as strings,
 * with the batch quantity qLote as an optional double.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Batch traceability of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class RastroPayload
{
    public string cAgreg { get; set; }
    public string dFab { get; set; }
    public string dVal { get; set; }
    public string nLote { get; set; }
    public double? qLote { get; set; }
}

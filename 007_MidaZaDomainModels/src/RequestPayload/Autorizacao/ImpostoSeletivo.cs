/*
 * Adds the item's situation code and class to the formula fields it inherits. It also holds the
 * value base, the specific rate with its quantity and unit, and the resulting amount vIS.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Selective tax (IS) of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class ImpostoSeletivo : ImpostoSeletivoFormula
{
    public string cClassTribIS { get; set; }
    public string CSTIS { get; set; }
    public double? pISEspec { get; set; }
    public double? qTrib { get; set; }
    public string uTrib { get; set; }
    public double? vBCIS { get; set; }
    public double? vIS { get; set; }
}

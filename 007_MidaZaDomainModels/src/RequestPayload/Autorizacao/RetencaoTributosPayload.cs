/*
 * Holds optional bases and withheld amounts: IRRF with its base, social security with its base,
 * and the PIS, COFINS and CSLL amounts, each null when absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Federal taxes withheld.
/// </summary>
[ExcludeFromCodeCoverage]
public class RetencaoTributosPayload
{
    public double? vBCIRRF { get; set; }
    public double? vBCRetPrev { get; set; }
    public double? vIRRF { get; set; }
    public double? vRetCOFINS { get; set; }
    public double? vRetCSLL { get; set; }
    public double? vRetPIS { get; set; }
    public double? vRetPrev { get; set; }
}

/*
 * Holds the credit-reversal amounts for CBS and IBS, each an optional double.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoEstornoCredito
{
    public double? vCBSEstCred { get; set; }
    public double? vIBSEstCred { get; set; }
}

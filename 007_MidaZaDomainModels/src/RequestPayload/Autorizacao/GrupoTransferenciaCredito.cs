/*
 * Holds the credit-transfer amounts for CBS and IBS, both optional doubles.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoTransferenciaCredito
{
    public double? vCBS { get; set; }
    public double? vIBS { get; set; }
}

/*
 * Holds the presumed credit for one tax: a code cCredPres plus an optional percentage, an amount
 * and an amount under condition.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoCredPres
{
    public string cCredPres { get; set; }
    public double? pCredPres { get; set; }
    public double? vCredPres { get; set; }
    public double? vCredPresCondSus { get; set; }
}

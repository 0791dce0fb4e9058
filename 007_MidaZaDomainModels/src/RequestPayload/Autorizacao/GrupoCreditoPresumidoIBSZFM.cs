/*
 * Holds the IBS presumed-credit group named ZFM: the period and credit type as strings, and the
 * credit amount as an optional double.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoCreditoPresumidoIBSZFM
{
    public string CompetApur { get; set; }
    public string tpCredPresIBSZFM { get; set; }
    public double? vCredPresIBSZFM { get; set; }
}

/*
 * Three settable fields. The two double fields are nullable, so an absent value stays null instead
 * of 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class CreditoPresumidoPayload
{
    public string cCredPresumido { get; set; }
    public double? pCredPresumido { get; set; }
    public double? vCredPresumido { get; set; }
}

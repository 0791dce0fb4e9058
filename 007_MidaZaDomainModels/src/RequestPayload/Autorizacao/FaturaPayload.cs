/*
 * Holds the invoice number NFat as text, with the original, discount and net amounts as optional
 * doubles.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class FaturaPayload
{
    public string NFat { get; set; }
    public double? VDesc { get; set; }
    public double? VLiq { get; set; }
    public double? VOrig { get; set; }
}

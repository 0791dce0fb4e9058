/*
 * Holds the rate-reduction fields; pRedAliq is a plain double, so an absent value reads 0, unlike
 * pAliqEfet.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoCamposReducaoAliquota
{
    public double? pAliqEfet { get; set; }
    public double pRedAliq { get; set; }
}

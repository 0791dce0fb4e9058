/*
 * Holds single-phase deferral values: a deferral percentage and a deferred amount for each of CBS
 * and IBS, all optional.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoMonofasiaDiferimento
{
    public double? PDifCBS { get; set; }
    public double? pDifIBS { get; set; }
    public double? vCBSMonoDif { get; set; }
    public double? vIBSMonoDif { get; set; }
}

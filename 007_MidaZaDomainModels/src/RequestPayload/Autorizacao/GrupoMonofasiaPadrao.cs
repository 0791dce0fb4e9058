/*
 * Holds standard single-phase values: the quantity base qBCMono, and the ad rem rate and resulting
 * amount for each of CBS and IBS, all optional.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoMonofasiaPadrao
{
    public double? AdRemCBS { get; set; }
    public double? AdRemIBS { get; set; }
    public double? qBCMono { get; set; }
    public double? vCBSMono { get; set; }
    public double? vIBSMono { get; set; }
}

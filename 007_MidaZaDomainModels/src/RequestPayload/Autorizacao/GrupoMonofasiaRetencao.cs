/*
 * Holds single-phase values under retention: a quantity base plus ad rem rates and amounts for CBS
 * and IBS, field for field like GrupoMonofasiaPadrao.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoMonofasiaRetencao
{
    public double? AdRemCBSReten { get; set; }
    public double? AdRemIBSReten { get; set; }
    public double? qBCMonoReten { get; set; }
    public double? vCBSMonoReten { get; set; }
    public double? vIBSMonoReten { get; set; }
}

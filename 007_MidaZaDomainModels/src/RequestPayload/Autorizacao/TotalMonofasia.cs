/*
 * Holds the single-phase totals: the standard, Ret and Reten amounts for CBS and for IBS, matching
 * GrupoMonofasiaPadrao, GrupoMonofasiaRetida and GrupoMonofasiaRetencao.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class TotalMonofasia
{
    public double? vCBSMono { get; set; }
    public double? vCBSMonoRet { get; set; }
    public double? vCBSMonoReten { get; set; }
    public double? vIBSMono { get; set; }
    public double? vIBSMonoRet { get; set; }
    public double? vIBSMonoReten { get; set; }
}

/*
 * Gathers four single-phase cases, each in its own class: standard, withheld, retention and
 * deferral. The item's CBS and IBS totals sit beside them, and groups that are not sent stay null.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Single-phase (monofásica) IBS/CBS of a fuel item.
/// </summary>
[ExcludeFromCodeCoverage]
public class GrupoIbsCbsMono
{
    public GrupoMonofasiaDiferimento gMonoDif { get; set; }
    public GrupoMonofasiaPadrao gMonoPadrao { get; set; }
    public GrupoMonofasiaRetida gMonoRet { get; set; }
    public GrupoMonofasiaRetencao gMonoReten { get; set; }
    public double? vTotCBSMonoItem { get; set; }
    public double? vTotIBSMonoItem { get; set; }
}

/*
 * Extends ImpostoIbsCbsFormula with the optional subgroups an item may carry: competence
 * adjustment, presumed credits, credit reversal and transfer, and single-phase taxation. IndDoacao
 * is kept as text, and absent subgroups stay null.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// IBS/CBS group (IBSCBS) of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class ImpostoIbsCbs : ImpostoIbsCbsFormula
{
    public GrupoAjusteCompetencia gAjusteCompet { get; set; }
    public GrupoCreditoPresumidoIBSZFM gCredPresIBSZFM { get; set; }
    public GrupoCreditoPresumidoOperacao gCredPresOper { get; set; }
    public GrupoEstornoCredito gEstornoCred { get; set; }
    public GrupoIbsCbsMono GIBSCBSMono { get; set; }
    public GrupoTransferenciaCredito gTransfCred { get; set; }
    public string IndDoacao { get; set; }
}

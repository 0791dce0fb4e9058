/*
 * Holds an item's IBS/CBS core: the base VBC and the total VIBS, the CBS, state IBS and municipal
 * IBS groups, optional presumed credits, and the government-purchase and regular-taxation groups,
 * any of them null.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoIbsCbs
{
    public GrupoIbsCbsItem GCBS { get; set; }
    public GrupoCredPres GCBSCredPres { get; set; }
    public GrupoCredPres GIBSCredPres { get; set; }
    public GrupoIbsCbsItem GIBSMun { get; set; }
    public GrupoIbsCbsItem GIBSUF { get; set; }
    public GrupoTributacaoCompraGov gTribCompraGov { get; set; }
    public GrupoTributacaoRegular GTribRegular { get; set; }
    public double? VBC { get; set; }
    public double? VIBS { get; set; }
}

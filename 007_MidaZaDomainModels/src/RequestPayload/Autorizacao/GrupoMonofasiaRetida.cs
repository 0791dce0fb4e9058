/*
 * Holds single-phase values already withheld, shaped like GrupoMonofasiaRetencao: the quantity
 * base QBCMonoRet plus ad rem rates and amounts for CBS and IBS.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoMonofasiaRetida
{
    public double? AdRemCBSRet { get; set; }
    public double? AdRemIBSRet { get; set; }
    public double? QBCMonoRet { get; set; }
    public double? vCBSMonoRet { get; set; }
    public double? vIBSMonoRet { get; set; }
}

/*
 * Holds a presumed credit of an operation: one code and one base amount, shared by a CBS group and
 * an IBS group, each a GrupoCredPres.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoCreditoPresumidoOperacao
{
    public string cCredPres { get; set; }
    public GrupoCredPres gCBSCredPres { get; set; }
    public GrupoCredPres gIBSCredPres { get; set; }
    public double? vBCCredPres { get; set; }
}

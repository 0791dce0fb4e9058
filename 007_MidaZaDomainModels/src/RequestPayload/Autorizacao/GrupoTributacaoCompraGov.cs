/*
 * Holds the taxation on government purchases: a rate and a resulting amount for each of CBS, state
 * IBS and municipal IBS, six optional doubles in all.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoTributacaoCompraGov
{
    public double? pAliqCBS { get; set; }
    public double? pAliqIBSMun { get; set; }
    public double? pAliqIBSUF { get; set; }
    public double? vTribCBS { get; set; }
    public double? vTribIBSMun { get; set; }
    public double? vTribIBSUF { get; set; }
}

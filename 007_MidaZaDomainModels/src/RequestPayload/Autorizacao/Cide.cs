/*
 * Plain settable record of three nullable doubles, so an unset value stays null, not 0.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao.Entities;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class Cide
{
    public double? qBCProd { get; set; }
    public double? vAliqProd { get; set; }
    public double? vCIDE { get; set; }
}

/*
 * Holds the regular-taxation values: the regular situation code and class as text, an optional
 * rate reduction, and an effective rate and tax amount for each of CBS, state IBS and municipal
 * IBS.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoTributacaoRegular
{
    public string cClassTribReg { get; set; }
    public string CSTReg { get; set; }
    public double? pAliqEfetRegCBS { get; set; }
    public double? pAliqEfetRegIBSMun { get; set; }
    public double? pAliqEfetRegIBSUF { get; set; }
    public double? pRedAliqReg { get; set; }
    public double? vTribRegCBS { get; set; }
    public double? vTribRegIBSMun { get; set; }
    public double? vTribRegIBSUF { get; set; }
}

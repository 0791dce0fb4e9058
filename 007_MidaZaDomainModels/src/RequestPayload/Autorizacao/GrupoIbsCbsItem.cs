using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Rate and value of one of CBS, state IBS or city IBS.
/// </summary>
[ExcludeFromCodeCoverage]
public class GrupoIbsCbsItem
{
    public GrupoInformacoesDevolucaoTributos GDevTrib { get; set; }
    public GrupoValoresDiferenciados GDif { get; set; }
    public GrupoCamposReducaoAliquota GRed { get; set; }
    public double? PCBS { get; set; }
    public double? PIBSMun { get; set; }
    public double? PIBSUF { get; set; }
    public double? vCBS { get; set; }
    public double? vIBSMun { get; set; }
    public double? vIBSUF { get; set; }
}

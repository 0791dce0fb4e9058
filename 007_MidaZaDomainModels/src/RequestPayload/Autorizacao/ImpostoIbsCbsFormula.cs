using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// IBS/CBS of an item as the tax handlers fill it: the rates found for its CST and class.
/// </summary>
[ExcludeFromCodeCoverage]
public class ImpostoIbsCbsFormula
{
    public bool? CalculaIBSCBS { get; set; }
    public string cClassTrib { get; set; }
    public string CodFormulaIBSCBS { get; set; }
    public string Cst { get; set; }
    public GrupoIbsCbs GIBSCBS { get; set; }
}

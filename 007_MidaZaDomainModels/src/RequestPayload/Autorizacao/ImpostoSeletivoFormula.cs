/*
 * Serves as the base of ImpostoSeletivo: a nullable switch CalculaIS, the formula code
 * CodFormulaIS and the rate pIS.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class ImpostoSeletivoFormula
{
    public bool? CalculaIS { get; set; }
    public string CodFormulaIS { get; set; }
    public double? pIS { get; set; }
}

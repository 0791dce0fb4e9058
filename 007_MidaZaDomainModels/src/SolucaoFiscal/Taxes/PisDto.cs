/*
 * Settable PIS entry. A CalculaPIS flag pairs with a formula code, and nullable rate, base and
 * amount fields stay null when absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes;

[ExcludeFromCodeCoverage]
public class PisDto
{
    public bool CalculaPIS {get;set;}
    public string CodFormulaPIS {get;set;}
    public string CST {get;set;}
    public double? pPIS {get;set;}
    public double? qBCProd {get;set;}
    public double? vAliqProd {get;set;}
    public double? vBC {get;set;}
    public double? vPIS {get;set;}
}

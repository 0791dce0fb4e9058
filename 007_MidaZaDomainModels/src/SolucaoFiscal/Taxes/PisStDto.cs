/*
 * Settable PIS-ST entry in the same shape as PisDto without CST. Nullable amounts stay null when
 * absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes;

[ExcludeFromCodeCoverage]
public class PisStDto
{
    public bool CalculaPISST {get;set;}
    public string CodFormulaPISST {get;set;}
    public double? pPIS {get;set;}
    public double? qBCProd {get;set;}
    public double? vAliqProd {get;set;}
    public double? vBC {get;set;}
    public double? vPIS {get;set;}
}

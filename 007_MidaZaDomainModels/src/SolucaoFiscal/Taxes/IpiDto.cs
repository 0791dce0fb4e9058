/*
 * Settable record for one IPI entry. CalculaIPI and CodFormulaIPI follow the same
 * flag-plus-formula pattern as the other tax records. Numeric amounts are nullable, but qSelo
 * defaults to 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes;

[ExcludeFromCodeCoverage]
public class IpiDto
{
    public bool CalculaIPI {get;set;}
    public string cEnq {get;set;}
    public string CNPJProd {get;set;}
    public string CodFormulaIPI {get;set;}
    public string cSelo {get;set;}
    public string CST {get;set;}
    public double? pIPI {get;set;}
    public double? pRedBC {get;set;}
    public int qSelo {get;set;}
    public double? qUnid {get;set;}
    public double? vBC {get;set;}
    public double? vIPI {get;set;}
    public double? vUnid {get;set;}
}

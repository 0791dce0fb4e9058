/*
 * Settable input record for one ICMS entry, deserialized with Newtonsoft. Each tax component pairs
 * a Calcula flag with a CodFormula text. Most rates, bases and amounts are nullable doubles, so an
 * absent value stays null instead of reading as zero. CST is the only member marked required.
 * Other absent members take their defaults: false for the flags, 0 for motDesICMS, null for the
 * rest.
 */
using MidaZa.Domain.Models.RequestPayload.Autorizacao;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes;

[ExcludeFromCodeCoverage]
public class IcmsDto
{
    public double? adRemICMS {get;set;}
    public double? adRemICMSRet {get;set;}
    public double? adRemICMSReten {get;set;}
    /// <summary>
    /// Plain bools, so a missing flag deserializes as false and that component is not switched on.
    /// </summary>
    public bool CalculaCredSN {get;set;}
    public bool CalculaICMS {get;set;}
    public bool CalculaICMSDeson {get;set;}
    public bool CalculaICMSEfet {get;set;}
    public bool CalculaICMSFCP {get;set;}
    public bool CalculaICMSFCPST {get;set;}
    public bool CalculaICMSST {get;set;}
    /// <summary>
    /// Formula codes matching the Calcula flags above, one per component. They stay null when not
    /// supplied.
    /// </summary>
    public string CodFormulaCredSN {get;set;}
    public string CodFormulaICMS {get;set;}
    public string CodFormulaICMSDeson {get;set;}
    public string CodFormulaICMSEfet {get;set;}
    public string CodFormulaICMSFCP {get;set;}
    public string CodFormulaICMSFCPST {get;set;}
    public string CodFormulaICMSST {get;set;}

    /// <summary>
    /// JsonRequired makes Newtonsoft throw during deserialization when CST is missing or null.
    /// </summary>
    [JsonRequired]
    public string CST {get;set;}
    /// <summary>
    /// Nullable bytes, so an absent code stays null instead of 0.
    /// </summary>
    public byte? indDeduzDeson {get;set;}
    public byte? modBC {get;set;}
    public byte? modBCST {get;set;}
    /// <summary>
    /// Non-nullable, unlike motRedAdRem below, so a missing value arrives as 0.
    /// </summary>
    public int motDesICMS {get;set;}
    public int? motRedAdRem {get;set;}
    public byte? orig {get;set;}
    public double? pCredSN {get;set;}
    public double? pDif {get;set;}
    public double? pFCP {get;set;}
    public double? pFCPDif {get;set;}
    public double? pFCPST {get;set;}
    public double? pFCPSTRet {get;set;}
    public double? pICMS {get;set;}
    public double? pICMSEfet {get;set;}
    public double? pICMSST {get;set;}
    public double? pMVAST {get;set;}
    public double? pRedAdRem {get;set;}
    public double? pRedBC {get;set;}
    public double? pRedBCEfet {get;set;}
    public double? pRedBCST {get;set;}
    public double? pST {get;set;}
    public double? qBCMono {get;set;}
    public double? qBCMonoRet {get;set;}
    public double? qBCMonoReten {get;set;}
    public double? vBC {get;set;}
    public double? vBCEfet {get;set;}
    public double? vBCFCP {get;set;}
    public double? vBCFCPST {get;set;}
    public double? vBCFCPSTRet {get;set;}
    public double? vBCST {get;set;}
    public double? vBCSTRet {get;set;}
    public double? vCredICMSSN {get;set;}
    public double? vFCP {get;set;}
    public double? vFCPDif {get;set;}
    public double? vFCPEfet {get;set;}
    public double? vFCPST {get;set;}
    public double? vFCPSTRet {get;set;}
    public double? vICMS {get;set;}
    public double? vICMSDeson {get;set;}
    public double? vICMSDif {get;set;}
    public double? vICMSEfet {get;set;}
    public double? vICMSMono {get;set;}
    public double? vICMSMonoDif {get;set;}
    public double? vICMSMonoOp {get;set;}
    public double? vICMSMonoRet {get;set;}
    public double? vICMSMonoReten {get;set;}
    public double? vICMSOp {get;set;}
    public double? vICMSST {get;set;}
    public double? vICMSSTRet {get;set;}
    public double? vICMSSubstituto {get;set;}
}

/*
 * Holds the item's ICMS-ST values as optional doubles, with CST and origin as text. They cover the
 * withheld base and amounts, the destination base and amount, the substitute's own ICMS, the
 * effective-rate fields and the FCP withheld alongside.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// ICMS-ST withheld before, passed on to the destination state (ICMSST) of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class IcmsStPayload
{
    public string CST { get; set; }
    public string orig { get; set; }
    public double? pFCPSTRet { get; set; }
    public double? pICMSEfet { get; set; }
    public double? pRedBCEfet { get; set; }
    public double? pST { get; set; }
    public double? vBCEfet { get; set; }
    public double? vBCFCPSTRet { get; set; }
    public double? vBCSTDest { get; set; }
    public double? vBCSTRet { get; set; }
    public double? vFCPSTRet { get; set; }
    public double? vICMSEfet { get; set; }
    public double? vICMSSTDest { get; set; }
    public double? vICMSSTRet { get; set; }
    public double? vICMSSubstituto { get; set; }
}

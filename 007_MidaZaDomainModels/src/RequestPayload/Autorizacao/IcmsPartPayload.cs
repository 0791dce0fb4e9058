/*
 * Carries an item's shared ICMS as flat properties: origin and CST, normal and ST bases, rates,
 * reductions and amounts, the desoneration fields, FCP-ST and the ST state. Most of these are
 * optional doubles.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// ICMS shared between states (ICMSPart) of an item.
/// </summary>
[ExcludeFromCodeCoverage]
public class IcmsPartPayload
{
    public string CST { get; set; }
    public int? indDeduzDeson { get; set; }
    /// <summary>
    /// modBC and modBCST are plain ints, so a payload without them reads 0 rather than null, unlike
    /// the nullable fields around them.
    /// </summary>
    public int modBC { get; set; }
    public int modBCST { get; set; }
    public int? motDesICMS { get; set; }
    public string orig { get; set; }
    public double? pBCOp { get; set; }
    public double? pFCPST { get; set; }
    public double? pICMS { get; set; }
    public double? pICMSST { get; set; }
    public double? pMVAST { get; set; }
    public double? pRedBC { get; set; }
    public double? pRedBCST { get; set; }
    public string UFST { get; set; }
    public double? vBC { get; set; }
    public double? vBCFCPST { get; set; }
    public double? vBCST { get; set; }
    public double? vFCPST { get; set; }
    public double? vICMS { get; set; }
    public double? vICMSDeson { get; set; }
    public double? vICMSST { get; set; }
}

/*
 * Describes a payment by its type TPag, its optional amount and indicator, and its card data,
 * which is the acquirer fields plus a CardNFCe list. TPag is a plain int, so an omitted type reads
 * 0.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// One payment of the document.
/// </summary>
[ExcludeFromCodeCoverage]
public class PagNFCePayload
{
    public string CAdmC { get; set; }
    public List<CardNFCe> CardNFCeList { get; set; }
    public string CNPJPag { get; set; }
    public string DPag { get; set; }
    public int? IndPag { get; set; }
    public int TPag { get; set; }
    public string UFPag { get; set; }
    public double? VPag { get; set; }
    public string XPag { get; set; }
}

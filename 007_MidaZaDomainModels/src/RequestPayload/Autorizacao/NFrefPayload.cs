/*
 * Bundles the references a document may carry. Single NF-e and CT-e keys and RefNfeSig are
 * strings, while RefEcfPayload, RefNfPayload and RefNfPPayload entries come in lists that are null
 * when none are sent.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Documents referred to by the document.
/// </summary>
[ExcludeFromCodeCoverage]
public class NFrefPayload
{
    public string RefCTe { get; set; }
    public List<RefEcfPayload> RefECFList { get; set; }
    public string RefNFe { get; set; }
    public string RefNfeSig { get; set; }
    public List<RefNfPayload> RefNFList { get; set; }
    public List<RefNfPPayload> RefNFPList { get; set; }
}

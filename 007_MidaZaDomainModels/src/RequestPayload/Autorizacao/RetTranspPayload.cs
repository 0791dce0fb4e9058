/*
 * Holds the service value, base, rate and withheld amount as optional doubles, with CFOP and the
 * municipality code CMunFG as strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// ICMS withheld on the transport service.
/// </summary>
[ExcludeFromCodeCoverage]
public class RetTranspPayload
{
    public string CFOP { get; set; }
    public string CMunFG { get; set; }
    public double? PICMSRet { get; set; }
    public double? VBCRet { get; set; }
    public double? VICMSRet { get; set; }
    public double? VServ { get; set; }
}

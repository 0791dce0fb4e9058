/*
 * Holds a referenced document's access key and an optional item number, nItem.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class DfeReferenciadoPayload
{
    public string ChaveAcesso { get; set; }
    public int? nItem { get; set; }
}

/*
 * Holds one referenced NF-e key, refNFe, as a string.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class PagAntecipadoPayload
{
    public string refNFe { get; set; }
}

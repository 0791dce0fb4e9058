/*
 * Holds a percentage pDif and an amount vDif, both optional doubles and null when not sent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoValoresDiferenciados
{
    public double? pDif { get; set; }
    public double? vDif { get; set; }
}

/*
 * Holds only the optional amount of tax returned, vDevTrib.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoInformacoesDevolucaoTributos
{
    public double? vDevTrib { get; set; }
}

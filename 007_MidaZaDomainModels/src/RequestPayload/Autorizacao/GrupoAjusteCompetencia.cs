/*
 * Holds a competence adjustment: the period competApur as text, with optional CBS and IBS amounts.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class GrupoAjusteCompetencia
{
    public string competApur { get; set; }
    public double? vCbs { get; set; }
    public double? vIbs { get; set; }
}

/*
 * Only carries data: every group and the base start null until a caller sets them.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// IBS/CBS totals (IBSCBSTot) of a document.
/// </summary>
[ExcludeFromCodeCoverage]
public class TotalIbsCbs
{
    public TotalCbs GCBS { get; set; }
    public GrupoEstornoCredito GEstornoCred { get; set; }
    public TotalIbs GIBS { get; set; }
    public TotalMonofasia GMono { get; set; }
    /// <summary>
    /// Nullable, so an unset base stays distinct from a base of zero.
    /// </summary>
    public double? vBCIBSCBS { get; set; }
}

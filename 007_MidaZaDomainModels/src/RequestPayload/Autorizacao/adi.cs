/*
 * Settable record where nAdicao and nSeqAdic default to 0 and nDraw stays null when unset.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class adi
{
    public string cFabricante { get; set; }
    public int nAdicao { get; set; }
    public int? nDraw { get; set; }
    public int nSeqAdic { get; set; }
    public double? vDescDI { get; set; }
}

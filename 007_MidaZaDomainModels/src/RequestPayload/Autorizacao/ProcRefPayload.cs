/*
 * Holds a referenced process: its number, indicator and act type, each kept as text.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class ProcRefPayload
{
    public string IndProc { get; set; }
    public string NProc { get; set; }
    public string TpAto { get; set; }
}

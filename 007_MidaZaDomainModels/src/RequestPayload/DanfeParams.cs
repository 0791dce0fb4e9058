/*
 * Settable group of DANFE options: extension, type and generation flags, consumer highlight, and a
 * nested Personalizacao that stays null when absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload;

[ExcludeFromCodeCoverage]
public class DanfeParams
{
    public int ExtensaoDanfe { get; set; }
    public bool? GeraDanfe { get; set; }
    public bool? GeraDanfe56mm { get; set; }
    public string ImpDestConsumidor { get; set; }
    public Personalizacao Personalizacao { get; set; }
    public int TpDanfe { get; set; }
}

using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Agendamento;

/// <summary>
/// Scheduled cancellation, with the series and number of the substitute document.
/// </summary>
[ExcludeFromCodeCoverage]
public class DadosAgendamentoCancelamento
{
    public long nNFSubs { get; set; }
    public int SerieSubs { get; set; }
}

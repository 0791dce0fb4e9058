/*
 * Holds item observations: one ObsContPayload and one ObsFiscoPayload, either of them null when
 * not sent.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class ObsItemPayload
{
    public ObsContPayload obsCont { get; set; }
    public ObsFiscoPayload obsFisco { get; set; }
}

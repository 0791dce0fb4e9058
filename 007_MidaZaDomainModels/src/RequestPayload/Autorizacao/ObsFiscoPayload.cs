/*
 * Shares the shape of ObsContPayload and fills the obsFisco slot of ObsItemPayload.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class ObsFiscoPayload
{
    public string XCampo { get; set; }
    public string XTexto { get; set; }
}

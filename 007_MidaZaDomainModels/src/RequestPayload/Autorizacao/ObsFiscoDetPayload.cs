/*
 * Holds a detail-level observation as a field name and text pair, xCampoDet and xTextoDet.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class ObsFiscoDetPayload
{
    public string xCampoDet { get; set; }
    public string xTextoDet { get; set; }
}

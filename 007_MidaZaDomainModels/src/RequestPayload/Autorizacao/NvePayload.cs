/*
 * Wraps one NVE code as a string, one code per object.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class NvePayload
{
    public string NVE { get; set; }
}

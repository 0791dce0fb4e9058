/*
 * Holds a transport vehicle given by Placa, RNTC and UF, in the same shape as ReboquePayload.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class VeicTranspPayload
{
    public string Placa { get; set; }
    public string RNTC { get; set; }
    public string UF { get; set; }
}

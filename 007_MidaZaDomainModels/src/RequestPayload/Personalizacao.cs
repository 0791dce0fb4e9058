/*
 * Settable display options: an integer Canhoto and a total-hiding flag.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload;

[ExcludeFromCodeCoverage]
public class Personalizacao
{
    public int Canhoto { get; set; }
    public bool OcultarValorTotal { get; set; }
}

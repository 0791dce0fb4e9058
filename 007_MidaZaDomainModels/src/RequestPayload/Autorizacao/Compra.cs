/*
 * Plain settable record of three optional text references.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class Compra
{
    public string xCont { get; set; }
    public string xNEmp { get; set; }
    public string xPed { get; set; }
}

/*
 * Holds one installment: DVenc and NDup as text, with the amount VDup as an optional double.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class DuplicataPayload
{
    public string DVenc { get; set; }
    public string NDup { get; set; }
    public double? VDup { get; set; }
}

/*
 * Holds a referenced note with slots for both CNPJ and CPF plus IE, and for state code, AAMM,
 * model, number and series. All are strings, so leading zeros survive.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class RefNfPPayload
{
    public string AAMM { get; set; }
    public string CNPJ { get; set; }
    public string CPF { get; set; }
    public string CUF { get; set; }
    public string IE { get; set; }
    public string Mod { get; set; }
    public string NF { get; set; }
    public string Serie { get; set; }
}

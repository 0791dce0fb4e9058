/*
 * Plain settable holder for one CNPJ and one CPF string.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload;

[ExcludeFromCodeCoverage]
public class AutXML
{
    public string CNPJ { get; set; }
    public string CPF { get; set; }
}

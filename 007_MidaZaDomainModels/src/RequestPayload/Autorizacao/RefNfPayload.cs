/*
 * Holds a referenced note: state code, AAMM, CNPJ, model, number and series as strings, like
 * RefNfPPayload without CPF and IE.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

[ExcludeFromCodeCoverage]
public class RefNfPayload
{
    public string AAMM { get; set; }
    public string CNPJ { get; set; }
    public string CUF { get; set; }
    public string Mod { get; set; }
    public string NNF { get; set; }
    public string Serie { get; set; }
}

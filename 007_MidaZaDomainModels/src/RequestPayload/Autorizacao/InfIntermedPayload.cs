using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// Intermediary (marketplace) of the sale.
/// </summary>
[ExcludeFromCodeCoverage]
public class InfIntermedPayload
{
    public string CNPJ { get; set; }
    public string idCadIntTran { get; set; }
}

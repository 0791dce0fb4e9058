using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.RequestPayload.Autorizacao;

/// <summary>
/// NF-e request.
/// </summary>
[ExcludeFromCodeCoverage]
public class DadosNFe : DadosNFCe
{
    public DanfeParams DanfeParams { get; set; }

    /// <summary>
    /// An entry (incoming) NF-e has tpNF 0, any other 1.
    /// </summary>
    public DadosNFe(bool entrada)
    {
        tpNF = (byte)(entrada ? 0 : 1);
    }
}

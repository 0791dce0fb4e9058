/*
 * Per-CNPJ contingency outcome. Success means FailureReason is null or empty. The two failure
 * factories write a message that embeds the CNPJ, which HasFailure then reports as true.
 */
namespace MidaZa.Domain.Models.Response;

public class ContingenciaResponse
{
    public static ContingenciaResponse AsDataEmissorNotFoundFailure(string cnpj)
    {
        return new ContingenciaResponse
        {
            CNPJ = cnpj,
            FailureReason = "Emissor " + cnpj + " não encontrado na base de dados do MidaZa."
        };
    }

    public static ContingenciaResponse AsProductNFCeNotExistsFailure(string cnpj)
    {
        return new ContingenciaResponse
        {
            CNPJ = cnpj,
            FailureReason = "Não existe o produto NFCe vinculado ao emissor " + cnpj + "."
        };
    }

    public static ContingenciaResponse AsSuccess(string cnpj)
    {
        return new ContingenciaResponse
        {
            CNPJ = cnpj
        };
    }

    public string CNPJ { get; set; }
    public string FailureReason { get; set; }

    /// <summary>
    /// AsSuccess never sets FailureReason, so it is the only factory that yields false.
    /// </summary>
    public bool HasFailure => !string.IsNullOrEmpty(FailureReason);
}

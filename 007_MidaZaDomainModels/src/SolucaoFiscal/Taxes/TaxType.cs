/*
 * Declares three tax kinds; having no explicit values, they take 0, 1 and 2 in order, so
 * ImpostoSelectivo is 0.
 */
namespace MidaZa.Domain.Models.SolucaoFiscal.Taxes;

public enum TaxType
{
    ImpostoSelectivo,
    IbsEstadoDevido,
    IbsMunicipioDevido
}

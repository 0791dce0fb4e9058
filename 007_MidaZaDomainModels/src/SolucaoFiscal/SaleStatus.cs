/*
 * Declares SaleStatus as an int-backed enumeration with no named members, so default(SaleStatus)
 * is 0.
 */
namespace MidaZa.Domain.Models.SolucaoFiscal
{
    public enum SaleStatus
    {
    }
}

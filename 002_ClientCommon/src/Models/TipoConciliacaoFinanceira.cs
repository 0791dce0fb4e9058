/*
 * Reconciliation kind; Geracao and Conciliacao are both 1, like Emissao.
 */
namespace Client.Common.Models
{
    public enum TipoConciliacaoFinanceira
    {
        Emissao = 1,
        Cancelamento = 2,
        Geracao = Emissao,
        Conciliacao = Emissao
    }
}

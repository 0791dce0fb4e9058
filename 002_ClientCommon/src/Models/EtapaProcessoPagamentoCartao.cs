/*
 * Card-payment stages from 1 to 4; a default value of 0 matches none of them.
 */
namespace Client.Common.Models
{
    public enum EtapaProcessoPagamentoCartao
    {
        EnviarPagamento = 1,
        PagamentoCartao = 2,
        EnviarDadosVenda = 3,
        RespostaFiscal = 4,
    }
}

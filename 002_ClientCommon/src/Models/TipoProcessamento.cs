/*
 * Processing kinds 1, 2, 3 and 5, with no member at 4. Many aliases fold into these: Cancelado and
 * DFe map to Inutilizacao, 3, not to Cancelamento, while Evento and GravarEvento map to 2.
 */
namespace Client.Common.Models
{
    public enum TipoProcessamento
    {
        Autorizacao = 1,
        Cancelamento = 2,
        Inutilizacao = 3,
        Consulta = 5,
        GravarAutorizada = Autorizacao,
        GravarAutorizadaEInutilizada = Inutilizacao,
        GravarEvento = Cancelamento,
        Padrao = Autorizacao,
        Normal = Autorizacao,
        Venda = Autorizacao,
        NFCe = Autorizacao,
        NFe = Autorizacao,
        Nfe = Autorizacao,
        Evento = Cancelamento,
        Cancelado = Inutilizacao,
        DFe = Inutilizacao
    }
}

namespace Client.Common.Models
{
    /// <summary>
    /// Value 4 is unused; Consulta is 5.
    /// </summary>
    public enum TipoProcessamento
    {
        Autorizacao = 1,
        Cancelamento = 2,
        Inutilizacao = 3,
        Consulta = 5,
        GravarAutorizada = 6,
        GravarAutorizadaEInutilizada = 7,
        GravarEvento = 8,
        Padrao = Autorizacao,
        Normal = Autorizacao,
        Venda = Autorizacao,
        NFCe = Autorizacao,
        NFe = Autorizacao,
        Nfe = Autorizacao,
        Evento = Cancelamento,
        Cancelado = Cancelamento,
        DFe = Inutilizacao
    }
}

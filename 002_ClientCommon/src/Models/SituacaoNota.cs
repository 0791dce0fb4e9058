/*
 * Note outcomes 1 to 6; lowercase cancelada also parses to 2.
 */
namespace Client.Common.Models
{
    public enum SituacaoNota
    {
        Autorizada = 1,
        Cancelada = 2,
        Inutilizada = 3,
        Denegado = 4,
        Rejeitada = 5,
        Pendente = 6,
        cancelada = Cancelada
    }
}

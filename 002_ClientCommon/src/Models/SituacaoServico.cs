/*
 * Service modes 1 to 3; OFFLINE equals Contingencia, 2.
 */
namespace Client.Common.Models
{
    public enum SituacaoServico
    {
        Online = 1,
        Contingencia = 2,
        Cancelado = 3,
        OFFLINE = Contingencia
    }
}

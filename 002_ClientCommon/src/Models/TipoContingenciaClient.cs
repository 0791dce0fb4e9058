/*
 * Contingency reason; None is 0, the default, and the reasons run from 1 to 6.
 */
namespace Client.Common.Models
{
    public enum TipoContingenciaClient
    {
        None = 0,
        ChaveAnterior = 1,
        ClientOffline = 2,
        ConsumoIndevido = 3,
        FalhaUltimaNota = 4,
        Obrigatoria = 5,
        Payload = 6,
    }
}

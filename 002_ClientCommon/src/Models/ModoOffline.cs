/*
 * Offline-mode flag; Nao is 0, so an unset value means off.
 */
namespace Client.Common.Models
{
    public enum ModoOffline
    {
        Nao = 0,
        Sim = 1
    }
}

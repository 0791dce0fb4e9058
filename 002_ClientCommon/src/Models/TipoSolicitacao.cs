/*
 * Request kind; NaoInformado is 0, the default.
 */
namespace Client.Common.Models
{
    public enum TipoSolicitacao
    {
        NaoInformado = 0,
        CancelaNfce = 1,
        AutorizaNfce = 2
    }
}

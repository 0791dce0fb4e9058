/*
 * Sale type; Nfce is 0 and shares that value with Nenhum and Offline, so an unset value reads as
 * Nfce.
 */
namespace Client.Common.Models
{
    public enum TipoSolicitacaoVenda
    {
        Nfce = 0,
        Cfe = 1,
        NFCe = Nfce,
        Nenhum = Nfce,
        Offline = Nfce,
        CFe = Cfe,
        SAT = Cfe,
        Sat = Cfe,
        Mfe = Cfe,
        Online = Cfe
    }
}

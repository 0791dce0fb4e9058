/*
 * Sync states 0 to 4; Pendente is the default 0, and Enviando is an alias of 1.
 */
namespace Client.Common.Models
{
    public enum StatusSincronizacaoMid
    {
        Pendente = 0,
        AguardandoSincronizacao = 1,
        Sincronizado = 2,
        Erro = 3,
        Offline = 4,
        Enviando = AguardandoSincronizacao
    }
}

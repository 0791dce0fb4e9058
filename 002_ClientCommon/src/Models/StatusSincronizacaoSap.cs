/*
 * Sync states 0 to 4 with aliases: Sucesso and Concluido both mean 2, Falha means 3, and
 * IgnorarEnvioSAP, 4, has no alias.
 */
namespace Client.Common.Models
{
    public enum StatusSincronizacaoSap
    {
        Pendente = 0,
        AguardandoSincronizacao = 1,
        Sincronizado = 2,
        Erro = 3,
        IgnorarEnvioSAP = 4,
        NaoIniciado = Pendente,
        Gravada = AguardandoSincronizacao,
        Sucesso = Sincronizado,
        Concluido = Sincronizado,
        Falha = Erro
    }
}

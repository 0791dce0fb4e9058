/*
 * Integrator response states 1 to 5; 0 matches none of them.
 */
namespace Client.Common.Models
{
    public enum StatusRespostaIntegrador
    {
        Pendente = 1,
        Recebido = 2,
        PendenteFinalizarVenda = 3,
        PendenteProcesso = 4,
        Erro = 5
    }
}

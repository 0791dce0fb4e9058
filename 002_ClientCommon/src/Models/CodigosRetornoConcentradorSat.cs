/*
 * Concentrator result codes, with Sucesso as 0 and Excesso as another name for 2.
 */
namespace Client.Common.Models
{
    public enum CodigosRetornoConcentradorSat
    {
        Sucesso = 0,
        ErroComunicacaoSAT = 1,
        ExcessoDeFila = 2,
        ErroNoSAT = 3,
        SimulandoFalha = 4,
        ErroInesperado = 5,
        Excesso = ExcessoDeFila
    }
}

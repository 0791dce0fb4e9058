/*
 * Yes/no flag with Nao as 0, so an unset value reads as no.
 */
namespace Client.Common.Models
{
    public enum EstadoUtilizaCfeSat
    {
        Nao = 0,
        Sim = 1
    }
}

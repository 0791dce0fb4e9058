/*
 * Yes/no flag; Nao is 0, the default, so an unset value reads as no.
 */
namespace Client.Common.Models
{
    public enum UtilizaIntegradorSefaz
    {
        Nao = 0,
        Sim = 1
    }
}

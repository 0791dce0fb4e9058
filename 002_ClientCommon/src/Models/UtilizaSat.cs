/*
 * Yes/no flag; Nao is 0, so an unset value means the SAT is not used.
 */
namespace Client.Common.Models
{
    public enum UtilizaSat
    {
        Nao = 0,
        Sim = 1
    }
}

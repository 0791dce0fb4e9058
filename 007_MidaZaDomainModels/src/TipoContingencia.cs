/*
 * Declares contingency modes: Off is set to 0, so Nortmal follows as 1 and ContingenciaFS as 2.
 */
namespace MidaZa.Domain.Models
{
    public enum TipoContingencia
    {
        Off = 0,
        Nortmal,
        ContingenciaFS
    }
}

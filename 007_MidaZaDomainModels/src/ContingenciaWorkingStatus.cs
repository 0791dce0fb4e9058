/*
 * Declares no members, so any value of it is an unnamed number, default 0.
 */
namespace MidaZa.Domain.Models
{
    public enum ContingenciaWorkingStatus
    {
    }
}

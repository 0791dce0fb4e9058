/*
 * Empty enum: no names are declared, and the default value is 0.
 */
namespace MidaZa.Domain.Models
{
    public enum InternalSourceSystem
    {
    }
}

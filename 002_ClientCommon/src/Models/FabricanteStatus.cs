/*
 * Ativo is 0, so an unset status reads as active.
 */
namespace Client.Common.Models
{
    public enum FabricanteStatus
    {
        Ativo = 0,
        Inativo = 1
    }
}

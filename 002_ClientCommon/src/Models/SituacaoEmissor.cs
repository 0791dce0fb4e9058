/*
 * Issuer state; INATIVO lets a case-sensitive parse of that spelling give 1.
 */
namespace Client.Common.Models
{
    public enum SituacaoEmissor
    {
        Ativo = 0,
        Inativo = 1,
        INATIVO = Inativo
    }
}

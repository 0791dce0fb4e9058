/*
 * Schema choice: 0 for authorization, also named Cfe, and 1 for cancellation.
 */
namespace Client.Common.Models
{
    public enum SefazActionSchema
    {
        Autorizacao = 0,
        Cancelamento = 1,
        Cfe = Autorizacao,
        CancelarSchema = Cancelamento
    }
}

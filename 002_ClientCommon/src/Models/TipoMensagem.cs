/*
 * Message source kind, 1 or 2; 0 matches neither.
 */
namespace Client.Common.Models
{
    public enum TipoMensagem
    {
        Controller = 1,
        Metodo = 2
    }
}

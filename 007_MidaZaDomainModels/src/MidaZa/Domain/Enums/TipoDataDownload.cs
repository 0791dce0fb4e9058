/*
 * No members are declared; every value is an unnamed number, starting at default 0.
 */
namespace MidaZa.Domain.Enums
{
    public enum TipoDataDownload
    {
    }
}

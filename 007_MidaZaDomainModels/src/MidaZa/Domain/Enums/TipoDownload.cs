/*
 * An enum without members, so only unnamed values such as the default 0 exist.
 */
namespace MidaZa.Domain.Enums
{
    public enum TipoDownload
    {
    }
}

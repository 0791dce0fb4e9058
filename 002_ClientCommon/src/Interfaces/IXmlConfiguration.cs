/*
 * Exposes a single read-only flag named for NT2020_006.
 */
namespace Client.Common.Interfaces
{
    public interface IXmlConfiguration
    {
        bool UseNT2020_006 { get; }
    }
}

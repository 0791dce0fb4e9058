/*
 * Reads a string asynchronously, given a base address and a header value.
 */
namespace Client.Interfaces.ParametrosCalculoTributario
{
    public interface IParametrosCalculoTributarioHandler
    {
        Task<string> GetAsync(string baseAddress, string header);
    }
}

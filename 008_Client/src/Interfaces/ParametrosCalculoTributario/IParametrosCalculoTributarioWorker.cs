/*
 * Offers fetching a string by base address and header, saving it, and a combined call.
 */
namespace Client.Interfaces.ParametrosCalculoTributario
{
    public interface IParametrosCalculoTributarioWorker
    {
        Task<string> GetAndSaveAsync(string baseAddress, string header);
        Task<string> GetAsync(string baseAddress, string header);
        void Save(string value);
    }
}

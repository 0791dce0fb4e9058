using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// Settings read at run time by configuration id and name, with the default given when absent.
    /// </summary>
    public interface IRuntimeAppConfig
    {
        Task<string> GetStringValueAsync(string configId, string name, string defaultValue);

        Task<string> GetTokenMideKeyAsync();

        Task<T> GetValueAsync<T>(string configId, string name, T defaultValue);
    }
}

/*
 * Read contract for aliquota data: a typed value by key, all fields of a hash, or a single hash
 * field.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces
{
    public interface IAliquotaHandlerProvider
    {
        Task<T> GetAsAsync<T>(string key);

        Task<IDictionary<string, string>> GetHashEntriesValuesAsync(string hashKey);

        Task<T> GetHashFieldAsync<T>(string hashKey, string field);
    }
}

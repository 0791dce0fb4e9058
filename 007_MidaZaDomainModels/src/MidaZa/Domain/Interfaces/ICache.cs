using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// Key-value cache with hash entries; typed reads of the cached configuration are the
    /// CacheExtensions methods.
    /// </summary>
    public interface ICache
    {
        Task<T> GetAsAsync<T>(string key);

        Task<T[]> GetAsAsync<T>(string[] keys);

        Task<IDictionary<string, string>> GetHashEntriesValuesAsync(string hashKey);

        Task<T> GetHashFieldAsync<T>(string hashKey, string field);

        Task<bool> SetAsync<T>(string key, T value) where T : class;

        Task<bool> SetAsync<T>(string key, T value, TimeSpan expirationTime) where T : class;
    }
}

/*
 * Implements the provider lookups by passing each key and field unchanged to ICache. Unlike the
 * client provider, it takes no response object and reads by key alone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MidaZa.Domain.Interfaces;

namespace MidaZa.Common.Handlers.Authorization
{
    public class AliquotaHandlerProviderCache : IAliquotaHandlerProvider
    {
        private readonly ICache _cache;
        
        public AliquotaHandlerProviderCache(ICache cache)
        {
            _cache = cache;
        }
        
        public async Task<T> GetAsAsync<T>(string key)
            => await _cache.GetAsAsync<T>(key);

        public async Task<IDictionary<string, string>> GetHashEntriesValuesAsync(string hashKey)
            => await _cache.GetHashEntriesValuesAsync(hashKey);

        public async Task<T> GetHashFieldAsync<T>(string hashKey, string field)
            => await _cache.GetHashFieldAsync<T>(hashKey, field);
    }
}

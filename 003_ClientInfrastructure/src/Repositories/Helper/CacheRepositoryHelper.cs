/*
 * Typed wrapper over an injected in-memory cache that reads and stores T entities by string key.
 * Both calls go straight to the cache, and a null cache is rejected at construction.
 */
using Client.Common.Interfaces;

namespace Client.Infrastructure.Repositories.Helper
{
    public class CacheRepositoryHelper<T> where T : class
    {
        private readonly ICacheInMemory _cacheInMemory;

        public CacheRepositoryHelper(ICacheInMemory cacheInMemory)
        {
            _cacheInMemory = cacheInMemory ?? throw new ArgumentNullException(nameof(cacheInMemory));
        }

        public T GetEntityCache(string key)
        {
            return _cacheInMemory.GetCache<T>(key);
        }

        public void SetEntityInCache(string key, T entity)
        {
            _cacheInMemory.RegisterClientMemoryInCache(key, entity);
        }
    }
}

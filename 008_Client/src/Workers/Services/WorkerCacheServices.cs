/*
 * Groups the in-memory cache and the general cache so a worker receives both through a single
 * dependency. The references are set once in the constructor.
 */
using Client.Common.Interfaces;
using Client.Interfaces.Workers.Services;
using MidaZa.Domain.Interfaces;

namespace Client.Workers.Services;
public class WorkerCacheServices : IWorkerCacheServices
{
    private ICacheInMemory _cacheInMemory;
    private ICache _cache;

    public WorkerCacheServices(ICacheInMemory memory, ICache cache)
    {
        _cacheInMemory = memory;
        _cache = cache;
    }

    public ICache Cache
        => _cache;

    public ICacheInMemory CacheInMemory
        => _cacheInMemory;
}

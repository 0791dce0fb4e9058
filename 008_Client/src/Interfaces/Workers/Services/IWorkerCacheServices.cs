/*
 * Bundles a worker's general cache and in-memory cache into one dependency.
 */
using Client.Common.Interfaces;
using MidaZa.Domain.Interfaces;

namespace Client.Interfaces.Workers.Services;

public interface IWorkerCacheServices
{
    ICache Cache { get; }
    ICacheInMemory CacheInMemory { get; }
}

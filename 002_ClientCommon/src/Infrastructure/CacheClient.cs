/*
 * Serves ICache reads by checking a database table before the in-memory cache. The typed
 * single-key read first queries the database for a row whose EmissorKey matches and deserializes
 * its stored JSON; when no row exists it falls back to the memory cache. That database lookup is
 * skipped whenever the memory cache holds true under "ValuesInCache". The string read, the
 * multi-key read and removal use only the memory cache.
 */
using Client.VALNENEX.Interface;
using Client.VALNENEX.Model;
using Client.Common.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;

namespace Client.Common.Infrastructure;

public class CacheClient(IMemoryCache memoryCache, IUnitOfWork unitOfWork) : ICache
{
    private IUnitOfWork db = unitOfWork;
    private readonly IMemoryCache _memoryCache = memoryCache;

    private async Task<(bool Success, T? Result)> GetDataInDataBase<T>(string key)
    {
        bool go;
        // If the flag entry is missing or not a bool, go stays false and the database is queried.
        _memoryCache.TryGetValue("ValuesInCache", out go);
        if (go)
        {
            return (false, default);
        }

        CacheDatabase? record = await db.GetRepository<CacheDatabase>().FindQuery().AsNoTracking().FirstOrDefaultAsync(x => x.EmissorKey == key);
        if (record is null)
        {
            return (false, default);
        }

        T? Data = JsonSerializerHelper.Deserialize<T>(record.DataEmissor);
        return (true, Data);
    }
    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public async Task<T> GetAsAsync<T>(string key)
    {
        var (Success, Result) = await GetDataInDataBase<T>(key);
        if (Success)
        {
            return Result;
        }
        // A missing key leaves Valor at default(T), so callers may receive null.
        _memoryCache.TryGetValue(key, out T? Valor);

        return Valor;
    }

    public Task<string> GetAsAsync(string key)
    {
        _memoryCache.TryGetValue(key, out object? foundValue);
        // Any non-null entry is returned as text through ToString, whatever its stored type.
        return foundValue is null ? Task.FromResult<string>(null!) : Task.FromResult(foundValue.ToString()!);
    }

    public Task<T[]> GetAsAsync<T>(string[] keys)
    {    
        T[] Values = new T[keys.Length];
        for (var i = 0; i < keys.Length; i++)
        {
            Values[i] = _memoryCache.Get<T>(keys[i]);
        }
        return Task.FromResult(Values);
    }

    public Task<bool> RemoveAsync(string key)
    {
        _memoryCache.Remove(key);
        return Task.FromResult(true);
    }
}

/*
 * Looks values up in a database table first and falls back to the in-process memory cache. Writes,
 * hash operations, expiry, existence checks and the identifier all throw NotSupportedException.
 * Each database read creates its own DI scope and unit of work and disposes them before returning,
 * so no database state is kept between calls. Single-key reads skip the database once the memory
 * cache holds a true flag under "ValuesInCache", while the multi-key read always queries it.
 */
using Client.VALNENEX.Domains;
using Client.Common.Helpers;
using Client.Infrastructure.Interfaces.Repositories;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Infrastructure.Cache;

/// <summary>
/// CacheClient
/// </summary>
public class CacheClient : ICache, IDisposable
{
    private readonly IMemoryCache _memoryCache;
    /// <summary>
    /// Used to resolve a fresh IUnitOfWork for each query, which is disposed together with its
    /// scope when the call ends.
    /// </summary>
    private readonly IServiceScopeFactory _scopeFactory;

    /// <summary>
    /// CacheClient
    /// </summary>
    /// <param name="memoryCache">Instancia de uma memoria cache</param>
    /// <param name="scopeFactory">Instancia de uma escopo</param>
    public CacheClient(IMemoryCache memoryCache,
                       IServiceScopeFactory scopeFactory)
    {
        _memoryCache = memoryCache;
        _scopeFactory = scopeFactory;
    }

    /// <summary>
    /// The bool separates "row found" from "no row or lookup skipped", so a stored default value is
    /// not mistaken for a miss.
    /// </summary>
    private async Task<(bool Retorno, T Value)> GetDataInDataBase<T>(string key)
    {
        // A missing flag reads as false, so the database is consulted until something stores true
        // under this key.
        _memoryCache.TryGetValue("ValuesInCache", out bool cacheLocalPrimeiraBuscaCarregada);

        if (cacheLocalPrimeiraBuscaCarregada)
            return (false, default);

        using var scope = _scopeFactory.CreateScope();
        using IUnitOfWork unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        // When several rows share the key, only the first one returned is used.
        var resultado = await unitOfWork.CacheDatabaseRepository.FirstOrDefaultAsync(x => x.EmissorKey == key);

        if (resultado is null)
        {
            return (false, default);
        }

        // DataEmissor holds the JSON form of T.
        var value = JsonSerializerHelper.Deserialize<T>(resultado.DataEmissor);
        return (true, value);
    }

    #region IDisposable Support

    /// <summary>
    /// Dispose
    /// </summary>
    /// <param name="disposing">Ira informar se ira ser executado no dispose</param>
    protected virtual void Dispose(bool disposing)
    {
    }

    #endregion IDisposable Support

    /// <summary>
    /// Hash operations are not supported by this cache and always throw.
    /// </summary>
    public Task<bool> DeleteHashEntryAsync(string hashKey, string field)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        // Dispose(bool) is empty, so this only suppresses finalization.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public Task<bool> ExistsAsync(string key)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// If key "a" has a row and the flag is unset, the deserialized row is returned. Otherwise the
    /// memory cache value is returned, or default(T) if "a" is absent there.
    /// </summary>
    public async Task<T> GetAsAsync<T>(string key)
    {
        var (retorno, value) = await GetDataInDataBase<T>(key);
        if (retorno)
            return value;

        _memoryCache.TryGetValue(key, out T valueMemoryCache);

        return valueMemoryCache;
    }

    /// <summary>
    /// Reads only the memory cache and returns the stored object's ToString text, so non-string
    /// values come back converted.
    /// </summary>
    public Task<string> GetAsAsync(string key)
    {
        _memoryCache.TryGetValue(key, out object value);

        if (value == null)
            return Task.FromResult<string>(null);

        return Task.FromResult(value.ToString());
    }

    /// <summary>
    /// Results are aligned by index with keys. For keys ["a","b"] with a row only for "a",
    /// result[0] is the deserialized row and result[1] comes from the memory cache. The flag
    /// checked by the single-key read is ignored here.
    /// </summary>
    public async Task<T[]> GetAsAsync<T>(string[] keys)
    {
        T[] result = new T[keys.Length];

        var cacheDatabaseDatas = await GetDataInDataBaseByKeysAsync(keys);
        // Null when no rows match, so every key falls through to the memory cache. ToDictionary
        // throws if two rows share an EmissorKey.
        var cacheDatabaseDictionary = cacheDatabaseDatas.Count == 0 ? null :
                             cacheDatabaseDatas.ToDictionary(
                                 x => x.EmissorKey,
                                 x => JsonSerializerHelper.Deserialize<T>(x.DataEmissor));

        for (int i = 0; i < keys.Length; i++)
        {
            var key = keys[i];
            if (cacheDatabaseDictionary is not null
                && cacheDatabaseDictionary.TryGetValue(key, out var value))
            {
                result[i] = value;
            }
            else
            {
                // Yields default(T) when the key is absent from the memory cache.
                result[i] = _memoryCache.Get<T>(key);
            }
        }

        return result;
    }

    public Task<Dictionary<string, object>> GetAsAsync(Dictionary<string, Type> keysWithTypes)
    {
        throw new NotSupportedException();
    }

    public Task<string[]> GetAsAsync(string[] keys)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// EF Core turns keys.Contains into an IN filter in the query, so an empty key list returns an
    /// empty list.
    /// </summary>
    public async Task<List<CacheDatabase>> GetDataInDataBaseByKeysAsync(IEnumerable<string> keys)
    {
        using var scope = _scopeFactory.CreateScope();
        using IUnitOfWork unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        return await unitOfWork.CacheDatabaseRepository.FindQuery().Where(x => keys.Contains(x.EmissorKey)).ToListAsync();
    }

    public Task<IDictionary<string, long>> GetHashEntriesAsync(string hashKey)
    {
        throw new NotSupportedException();
    }

    public Task<long> GetHashEntriesSumAsync(string hashKey)
    {
        throw new NotSupportedException();
    }

    public Task<IDictionary<string, string>> GetHashEntriesValuesAsync(string hashKey)
    {
        throw new NotSupportedException();
    }

    public Task<string> GetHashFieldAsync(string hashKey, string field)
    {
        throw new NotSupportedException();
    }

    public Task<T> GetHashFieldAsync<T>(string hashKey, string field)
    {
        throw new NotSupportedException();
    }

    public CacheIdentifier GetIdentifier()
    {
        throw new NotSupportedException();
    }

    public Task<bool> HasHashFieldAsync(string hashKey, string field)
    {
        throw new NotSupportedException();
    }

    public Task<long> IncrementHashEntryAsync(string hashKey, string field, long value = 1)
    {
        throw new NotSupportedException();
    }

    public Task<bool> KeyExpireAsync(string key, TimeSpan expirationTime)
    {
        throw new NotSupportedException();
    }

    public Task<TimeSpan?> KeyTimeToLiveAsync(string key)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Removes only the memory entry, so a database row for the same key is still returned by
    /// GetAsAsync&lt;T&gt;. Reports true whether or not the key existed.
    /// </summary>
    public Task<bool> RemoveAsync(string key)
    {
        _memoryCache.Remove(key);

        return Task.FromResult(true);
    }

    public Task<bool> SetAsync<T>(string key, T value) where T : class
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetAsync<T>(string key, T value, TimeSpan expirationTime) where T : class
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetAsync(string key, string value)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetAsync(string key, string value, TimeSpan expirationTime)
    {
        throw new NotSupportedException();
    }

    public Task<bool> SetHashFieldAsync(string hashKey, string field, string value)
    {
        throw new NotSupportedException();
    }

    public Task<long> SetIncrementAsync(string key, long value = 1)
    {
        throw new NotSupportedException();
    }
}

/*
 * Keeps the tax-calculation parameter string in the process memory cache under one fixed key,
 * exposed through the same get and save interface as the file-backed handler.
 */
using Client.Interfaces.ParametrosCalculoTributario;
using Microsoft.Extensions.Caching.Memory;
using System.Threading.Tasks;

namespace Client.Handler.ParametrosCalculoTributario;

public class ParametrosCalculoTributarioHandlerInMemory : IParametrosCalculoTributarioHandler, IParametrosCalculoTributarioHandlerDataManipulation
{
    public ParametrosCalculoTributarioHandlerInMemory(IMemoryCache memoryCache)
    {
        _memoryCache = memoryCache;
    }

    private const string KeyToCache = "parametros-calculo-tributario";
    private readonly IMemoryCache _memoryCache;

    private string GetParametrosFromMemoryCache()
    {
        if (_memoryCache.TryGetValue(KeyToCache, out string parametros))
            return parametros;

        return null;
    }

    private void SetParametrosAtMemoryCache(string value)
    {
        // No entry options are given, so no expiration is set here; each Save replaces the earlier
        // value.
        _memoryCache.Set(KeyToCache, value);
    }

    /// <summary>
    /// Both arguments are ignored; returns null until Save has stored a value.
    /// </summary>
    public Task<string> GetAsync(string baseAddress, string header)
    {
        var parametros = GetParametrosFromMemoryCache();

        return Task.FromResult(parametros);
    }

    public void Save(string value)
    {
        SetParametrosAtMemoryCache(value: value);
    }
}

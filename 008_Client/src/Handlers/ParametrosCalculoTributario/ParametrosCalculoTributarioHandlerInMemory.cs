/*
 * Keeps the tax-calculation parameters string in the injected IMemoryCache under one fixed key.
 * GetAsync ignores its address and header arguments and returns the cached string, or null when
 * nothing is cached. Save replaces that entry, and passes no expiration options.
 */
using Client.Interfaces.ParametrosCalculoTributario;
using Microsoft.Extensions.Caching.Memory;

namespace Client.Handlers.ParametrosCalculoTributario
{
    public class ParametrosCalculoTributarioHandlerInMemory : IParametrosCalculoTributarioHandler, IParametrosCalculoTributarioHandlerDataManipulation
    {
        private readonly IMemoryCache _memoryCache;
        private const string KeyToCache = "parametros-calculo-tributario";

        private string GetParametrosFromMemoryCache()
        {
            // TryGetValue with an out string also returns false when the entry holds a value of
            // another type, so that case returns null too.
            if (_memoryCache.TryGetValue(KeyToCache, out string parametrosCalculoTributario))
            {
                return parametrosCalculoTributario;
            }

            return null;
        }

        private void SetParametrosAtMemoryCache(string value)
        {
            _memoryCache.Set(KeyToCache, value);
        }

        public Task<string> GetAsync(string baseAddress, string header)
        {
            var parametrosCalculoTributario = GetParametrosFromMemoryCache();
            return Task.FromResult(parametrosCalculoTributario);
        }

        public ParametrosCalculoTributarioHandlerInMemory(IMemoryCache memoryCache)
        {
            _memoryCache = memoryCache;
        }

        public void Save(string value)
        {
            SetParametrosAtMemoryCache(value);
        }
    }
}

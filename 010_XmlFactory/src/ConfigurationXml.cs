/*
 * Loads feature switches for technical-note rules from a shared cache into boolean properties,
 * most keyed by state and one by CNPJ. CheckUsingNTAsync builds ten cache keys, fetches them in
 * one batched call and maps each result back by position. The key array and the index assignments
 * must therefore stay in the same order. The properties only reflect the cache after that call
 * completes; before it, or when nothing comes back, they keep their current values (false on a new
 * instance).
 */
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Interfaces.SefazXml;
using MidaZa.Domain.Models.Config;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace XmlFactory
{
    public class ConfigurationXml
        : IConfigurationXml
    {
        private readonly ICache _cache;

        public bool UtilizaNT2019_001 { get; set; }
        public bool UtilizaNT2021_004 { get; set; }
        public bool UtilizaNT2023_004 { get; set; }
        public bool UtilizaNT2024_003 { get; set; }
        public bool UtilizaNT2025_001Cnpj { get; set; }
        public bool UtilizaNT2025_001Uf { get; set; }
        public bool UtilizaNT2025_002 { get; set; }
        public bool UtilizaNT2025_002_v1_20 { get; set; }
        public bool UtilizaNT2025_002_v1_30 { get; set; }
        public bool UtilizaNT2022_002_v1_30 { get; set; }

        /// <summary>
        /// Missing, null or unparseable values all read as false. bool.TryParse accepts "true" and
        /// "false" in any letter case, with surrounding whitespace allowed.
        /// </summary>
        private static bool GetValueFromParam(string value)
        {
            bool result;
            if (!bool.TryParse(value, out result))
                return false;

            return result;
        }

        public async Task CheckUsingNTAsync(string uf, string cnpj)
        {
            var cacheParameterKeyNT2019_001 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2019_001(uf));
            var cacheParameterKeyNT2021_004 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2021_004(uf));
            var cacheParameterKeyNT2023_004 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2023_004(uf));
            var cacheParameterKeyNT2024_003 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2024_003(uf));
            var cacheParameterKeyNT2025_001Uf = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_001(uf));
            // This is the only key built from the CNPJ rather than the state, passed as a named
            // argument. The state-based NT2025_001 key is built separately above.
            var cacheParameterKeyNT2025_001Cnpj = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_001(cnpj: cnpj));
            var cacheParameterKeyNT2025_002 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002(uf));
            var cacheParameterKeyNT2025_002_v1_20 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002_v1_20(uf));
            var cacheParameterKeyNT2025_002_v1_30 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2025_002_v1_30(uf));
            var cacheParameterKeyNT2022_002_v1_30 = CacheKeyNameBuilder.GenerateParametroKey(ParametroConfig.UtilizaNT2022_002_v1_30(uf));

            var cacheParameterKeys = new[]
            {
                cacheParameterKeyNT2019_001,
                cacheParameterKeyNT2021_004,
                cacheParameterKeyNT2023_004,
                cacheParameterKeyNT2024_003,
                cacheParameterKeyNT2025_001Uf,
                cacheParameterKeyNT2025_001Cnpj,
                cacheParameterKeyNT2025_002,
                cacheParameterKeyNT2025_002_v1_20,
                cacheParameterKeyNT2025_002_v1_30,
                cacheParameterKeyNT2022_002_v1_30
            };

            // Fetches all ten keys in a single round-trip. The code expects one entry per key, in
            // key order; an entry that is null reads as false through the null-conditional reads
            // below.
            var cachedValue = await _cache.GetAsAsync<ParametroCacheValue>(cacheParameterKeys);

            // When no entry comes back at all, every flag is left untouched rather than reset to
            // false.
            if (cachedValue.Any())
            {
                this.UtilizaNT2019_001 = GetValueFromParam(cachedValue[0]?.Valor);
                this.UtilizaNT2021_004 = GetValueFromParam(cachedValue[1]?.Valor);
                this.UtilizaNT2023_004 = GetValueFromParam(cachedValue[2]?.Valor);
                this.UtilizaNT2024_003 = GetValueFromParam(cachedValue[3]?.Valor);
                this.UtilizaNT2025_001Uf = GetValueFromParam(cachedValue[4]?.Valor);
                this.UtilizaNT2025_001Cnpj = GetValueFromParam(cachedValue[5]?.Valor);
                this.UtilizaNT2025_002 = GetValueFromParam(cachedValue[6]?.Valor);
                this.UtilizaNT2025_002_v1_20 = GetValueFromParam(cachedValue[7]?.Valor);
                this.UtilizaNT2025_002_v1_30 = GetValueFromParam(cachedValue[8]?.Valor);
                this.UtilizaNT2022_002_v1_30 = GetValueFromParam(cachedValue[9]?.Valor);
            }
        }

        /// <summary>
        /// The flags are per-instance state, so an instance reflects the last uf and cnpj it was
        /// checked for.
        /// </summary>
        public ConfigurationXml(ICache cache)
        {
            _cache = cache;
        }
    }
}

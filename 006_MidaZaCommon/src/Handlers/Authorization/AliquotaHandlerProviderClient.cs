/*
 * Answers parameter lookups from an already decoded AliquotaResponse held in memory. Entries in
 * ParametrosCalculoTributario are matched by Key; plain lookups read the entry's Value, and hash
 * lookups read a field from its KeyValues. Results are wrapped in completed tasks, and a miss
 * yields default(T). TransformData produces the response these lookups consume.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Helpers;
using MidaZa.Domain.Interfaces;
using MidaZa.Domain.Models.Config.Aliquota;

namespace MidaZa.Common.Handlers.Authorization
{
    public class AliquotaHandlerProviderClient : IAliquotaHandlerProviderClient
    {
        public Task<T> GetAsAsync<T>(AliquotaResponse data,
                                     string key)
        {
            // Takes the first entry whose key matches. A null response, list, entry or Value all
            // return default(T).
            var entry = data?.ParametrosCalculoTributario?.FirstOrDefault(x => x.Key == key)?.Value;
            if (entry is null)
            {
                return Task.FromResult<T>(default);
            }
            var type = typeof(T);
            var isSimpleType = IsSimpleType(type);
            // Enums and Guid are parsed from text; primitives, string, decimal and DateTime go through
            // Convert.ChangeType; anything else is parsed as JSON. A text that does not convert throws.
            var entryAsT = isSimpleType ? ConvertSimple<T>(entry.ToString(), type) : JsonConvertHelper.Deserialize<T>(entry.ToString());
            return Task.FromResult(entryAsT);
        }

        public Task<T> GetHashFieldAsync<T>(AliquotaResponse data,
                                            string hashKey,
                                            string field)
        {
            var keyValues = data?.ParametrosCalculoTributario?.FirstOrDefault(x => x.Key == hashKey)?.KeyValues;
            // A missing hash key or field returns default(T), so a double? lookup gives null and a
            // bool lookup gives false.
            if (keyValues is not null && keyValues.TryGetValue(field, out var keyValue))
            {
                var type = typeof(T);
                var isSimpleType = IsSimpleType(type);
                var entryAsT = isSimpleType ? ConvertSimple<T>(keyValue, type) : JsonConvertHelper.Deserialize<T>(keyValue);
                return Task.FromResult(entryAsT);
            }

            return Task.FromResult<T>(default);
        }

        public AliquotaResponse TransformData(string compactedData)
        {
            // The string is passed through DecodeToZIP, and the result is deserialized from JSON
            // into the response.
            var decodedData = compactedData.DecodeToZIP();
            var data = JsonConvertHelper.Deserialize<AliquotaResponse>(decodedData);
            return data;
        }

        private static T ConvertSimple<T>(string text, Type type)
        {
            if (type.IsEnum)
            {
                // Enum.Parse throws when the text names no member of the enum.
                return (T)Enum.Parse(type, text);
            }
            if (type == typeof(Guid))
            {
                return (T)(object)Guid.Parse(text);
            }
            // Convert.ChangeType parses the string with the current culture's number and date
            // formats.
            return (T)Convert.ChangeType(text, type);
        }

        private static bool IsSimpleType(Type type)
        {
            // Nullable types such as double? are not counted as simple, so they are read through
            // JSON deserialization.
            return type.IsPrimitive ||
                   type.IsEnum ||
                   type == typeof(string) ||
                   type == typeof(decimal) ||
                   type == typeof(DateTime) ||
                   type == typeof(Guid);
        }
    }
}

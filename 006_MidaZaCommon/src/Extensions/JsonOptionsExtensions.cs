/*
 * Builds one System.Text.Json configuration when the type is first used and copies it onto
 * caller-supplied options through Default. InitJsonOptions applies the naming, case and
 * null-handling settings and then adds the shared converters. Default copies those three settings
 * and every converter onto the given options and returns them for chaining.
 */
using MidaZa.Common.Serialization.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class JsonOptionsExtensions
    {
        /// <summary>
        /// Static fields initialize in text order, so this list must stay above _options; if moved
        /// below, InitJsonOptions would read a null list and throw during type initialization.
        /// </summary>
        private static readonly List<JsonConverter> _converters = new()
        {
            new Int16JsonConverter(),
            new Int32JsonConverter(),
            new Int64JsonConverter(),
            new ByteJsonConverter(),
            new StringJsonConverter(),
            new DoubleJsonConverter(),
            new BooleanJsonConverter(),

            new Int16NullableJsonConverter(),
            new Int32NullableJsonConverter(),
            new Int64NullableJsonConverter(),
            new ByteNullableJsonConverter(),
            new DoubleNullableJsonConverter(),
            new BooleanNullableJsonConverter()
        };

        private static readonly JsonSerializerOptions _options = InitJsonOptions();

        private static JsonSerializerOptions AddConverters(this JsonSerializerOptions options)
        {
            foreach (var converter in _converters)
            {
                options.Converters.Add(converter);
            }

            return options;
        }

        private static JsonSerializerOptions AddOptions(this JsonSerializerOptions options)
        {
            // A null naming policy writes property names exactly as declared; reading still
            // matches names in any case, and null-valued properties are left out of the output.
            options.PropertyNamingPolicy = null;
            options.PropertyNameCaseInsensitive = true;
            options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;

            return options;
        }

        private static JsonSerializerOptions InitJsonOptions()
        {
            var options = new JsonSerializerOptions();

            options.AddOptions();

            options.AddConverters();

            return options;
        }

        /// <summary>
        /// Copies settings instead of handing out _options, so each caller keeps its own instance
        /// while the converter objects are shared. Calling this twice on one options object adds
        /// every converter twice.
        /// </summary>
        public static JsonSerializerOptions Default(this JsonSerializerOptions options)
        {
            options.PropertyNamingPolicy = _options.PropertyNamingPolicy;
            options.PropertyNameCaseInsensitive = _options.PropertyNameCaseInsensitive;
            options.DefaultIgnoreCondition = _options.DefaultIgnoreCondition;

            foreach (var converter in _options.Converters)
            {
                options.Converters.Add(converter);
            }

            return options;
        }
    }
}

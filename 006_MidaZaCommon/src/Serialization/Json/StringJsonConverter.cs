/*
 * Lets string properties accept JSON numbers as well as strings. Integers become their decimal
 * text, other numbers become invariant-culture double text, and strings pass through unchanged.
 * Writing always emits a JSON string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class StringJsonConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                return reader.GetString();
            }

            if (reader.TokenType == JsonTokenType.Number)
            {
                long longValue;
                // Integers that fit in Int64 are tried first, so 42 becomes "42". A fraction such
                // as 1.5, or an integer too large for Int64, falls to the double branch, so 1.5
                // gives "1.5".
                if (reader.TryGetInt64(out longValue))
                {
                    return longValue.ToString();
                }
                double doubleValue;
                if (reader.TryGetDouble(out doubleValue))
                {
                    return doubleValue.ToString(CultureInfo.InvariantCulture);
                }
            }

            // Booleans, objects and arrays end here.
            throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {this.GetType()} .");
        }

        [ExcludeFromCodeCoverage]
        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value);
        }
    }
}

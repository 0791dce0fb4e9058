/*
 * Reads an optional long from a JSON number or from numeric text; blank text gives null, and other
 * tokens or unparsable text raise JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class Int64NullableJsonConverter : JsonConverter<long?>
{
    public override long? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Fractional or out-of-range numbers such as 2.5 make GetInt64 throw FormatException.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetInt64();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            // long.TryParse uses the current culture, and text such as "2.5" fails and reaches the
            // exception.
            if (long.TryParse(stringValue, out var valueLong))
                return valueLong;
        }

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, long? value, JsonSerializerOptions options) => writer.WriteNumberValue(value!.Value);
}

/*
 * Reads a long from a JSON number, from numeric text or from null, with blank text and null both
 * giving 0; anything else raises JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class Int64JsonConverter : JsonConverter<long>
{
    public override long Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetInt64 throws FormatException for fractional or out-of-range numbers, for example 2.5.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetInt64();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return 0;

            if (long.TryParse(stringValue, out var valueLong))
                return valueLong;
        }

        // The serializer passes JSON null to converters for non-nullable value types, so this
        // branch is reached.
        if (reader.TokenType is JsonTokenType.Null)
            return 0;

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, long value, JsonSerializerOptions options) => writer.WriteNumberValue(value);
}

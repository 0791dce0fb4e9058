/*
 * Reads a short from a JSON number, from numeric text or from null, with blank text and null both
 * giving 0; anything else raises JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class Int16JsonConverter : JsonConverter<short>
{
    public override short Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetInt16 throws FormatException outside -32768 to 32767, for example 40000.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetInt16();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return 0;

            if (short.TryParse(stringValue, out var valueShort))
                return valueShort;
        }

        // The serializer passes JSON null to converters for non-nullable value types, so this
        // branch is reached.
        if (reader.TokenType is JsonTokenType.Null)
            return 0;

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, short value, JsonSerializerOptions options) => writer.WriteNumberValue(value);
}

/*
 * Reads a byte from a JSON number, from numeric text or from null, mapping blank text and null to
 * 0; other tokens and unparsable text raise JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class ByteJsonConverter : JsonConverter<byte>
{
    public override byte Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetByte throws FormatException for a fractional or out-of-range number, for example 1.5
        // or 300.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetByte();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return 0;

            if (byte.TryParse(stringValue, out var valueByte))
                return valueByte;
        }

        // Converters for non-nullable value types are given JSON null by the serializer, so this
        // branch is reached.
        if (reader.TokenType is JsonTokenType.Null)
            return 0;

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, byte value, JsonSerializerOptions options) => writer.WriteNumberValue(value);
}

/*
 * Reads an optional byte from a JSON number or from numeric text; blank text gives null, and any
 * other token or unparsable text raises JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class ByteNullableJsonConverter : JsonConverter<byte?>
{
    public override byte? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Fractional or out-of-range numbers such as 256 make GetByte throw FormatException.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetByte();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            // Text such as "300" fails TryParse and ends at the exception below.
            if (byte.TryParse(stringValue, out var valueByte))
                return valueByte;
        }

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, byte? value, JsonSerializerOptions options)
        => writer.WriteNumberValue(value!.Value);
}

/*
 * Reads an optional short from a JSON number or from numeric text; blank text gives null, and
 * other tokens or unparsable text raise JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class Int16NullableJsonConverter : JsonConverter<short?>
{
    public override short? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Fractional or out-of-range numbers such as 40000 make GetInt16 throw FormatException.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetInt16();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            // short.TryParse uses the current culture, and text such as "40000" fails and reaches
            // the exception.
            if (short.TryParse(stringValue, out var valueint16))
                return valueint16;
        }

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, short? value, JsonSerializerOptions options) => writer.WriteNumberValue(value!.Value);
}

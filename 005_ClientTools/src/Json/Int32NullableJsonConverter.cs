/*
 * Reads an optional int from a JSON number or from numeric text; blank text gives null, and other
 * tokens or unparsable text raise JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class Int32NullableJsonConverter : JsonConverter<int?>
{
    public override int? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // GetInt32 throws FormatException for fractional or out-of-range numbers such as 3.5.
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetInt32();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            // int.TryParse uses the current culture, and text such as "3.5" fails and reaches the
            // exception.
            if (int.TryParse(stringValue, out var valueInt))
                return valueInt;
        }

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, int? value, JsonSerializerOptions options)
        => writer.WriteNumberValue(value!.Value);
}

/*
 * Reads a nullable boolean from the JSON literals true and false or from text such as "True",
 * treating blank text as no value; other tokens and unrecognized text raise JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class BooleanNullableJsonConverter : JsonConverter<bool?>
{
    public override bool? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType is JsonTokenType.True)
            return true;

        if (reader.TokenType is JsonTokenType.False)
            return false;

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            // bool.TryParse ignores case and surrounding spaces, so " false " reads as false,
            // while text like "yes" or "1" falls through to the exception.
            if (bool.TryParse(stringValue, out var valueBool))
                return valueBool;
        }

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, bool? value, JsonSerializerOptions options) =>
        writer.WriteBooleanValue(value!.Value);
}

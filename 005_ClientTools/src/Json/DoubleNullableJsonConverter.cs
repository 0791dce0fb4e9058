/*
 * Reads an optional double from a JSON number or from text, handing non-blank text to
 * DoubleOperations so that both the 1.5 and the 1,5 styles are accepted. Blank text gives null,
 * and other tokens raise JsonException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Tools.Json;

public class DoubleNullableJsonConverter : JsonConverter<double?>
{
    /// <summary>
    /// One parser per converter, created in the constructor; it holds the two culture patterns used
    /// on every string read.
    /// </summary>
    private readonly DoubleOperations _doubleOperations;

    public DoubleNullableJsonConverter() => _doubleOperations = new DoubleOperations();

    public override double? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType is JsonTokenType.Number)
            return reader.GetDouble();

        if (reader.TokenType is JsonTokenType.String)
        {
            var stringValue = reader.GetString();

            if (string.IsNullOrWhiteSpace(stringValue))
                return null;

            return _doubleOperations.TryConvertStringToDouble(reader, stringValue);
        }

        throw new JsonException($"Não foí possível realizar a conversão do valor:{reader.GetString()} em {GetType()} .");
    }

    [ExcludeFromCodeCoverage]
    public override void Write(Utf8JsonWriter writer, double? value, JsonSerializerOptions options) => writer.WriteNumberValue(value!.Value);
}

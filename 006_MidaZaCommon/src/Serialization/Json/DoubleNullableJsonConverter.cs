/*
 * Nullable counterpart of DoubleJsonConverter: JSON numbers and pt-BR or en-US numeric strings
 * read as values. A JSON null or a blank string reads as null instead of 0. Read is overridden, so
 * the base class's exception wrapping does not apply.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class DoubleNullableJsonConverter : BaseJsonConverter<double?>
    {
        private readonly DoubleOperations _doubleOperations = new DoubleOperations();

        public override double? Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Number:
                    return ReadNumber(ref reader);
                case JsonTokenType.String:
                    var stringValue = reader.GetString();
                    if (string.IsNullOrWhiteSpace(stringValue))
                    {
                        return null;
                    }
                    return ParseString(stringValue);

                case JsonTokenType.Null:
                    return null;
                default:
                    throw new JsonException("Valor inválido para double.");
            }
        }

        protected override double? ParseString(string value)
        {
            // A string matching neither format, such as "1,234.5", throws a JsonException.
            return _doubleOperations.TryConvertStringToDouble(value);
        }

        protected override double? ReadNumber(ref Utf8JsonReader reader)
        {
            return reader.GetDouble();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, double? value, JsonSerializerOptions options)
        {
            // Missing values are written as JSON null.
            if (value.HasValue)
            {
                writer.WriteNumberValue(value.Value);
            }
            else
            {
                writer.WriteNullValue();
            }            
        }
    }
}

/*
 * Nullable byte converter: numbers and numeric strings read as values, JSON null and blank strings
 * read as null, and null is written as JSON null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class ByteNullableJsonConverter : BaseJsonConverter<byte?>
    {
        protected override byte? ParseString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            return byte.Parse(value);
        }

        protected override byte? ReadNumber(ref Utf8JsonReader reader)
        {
            // GetByte throws for fractions or values outside 0 to 255, such as 300, and the base
            // rethrows it as a JsonException.
            return reader.GetByte();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, byte? value, JsonSerializerOptions options)
        {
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

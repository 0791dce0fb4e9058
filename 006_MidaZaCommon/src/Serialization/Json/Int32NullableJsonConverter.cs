/*
 * Nullable int converter: numbers and numeric strings read as values, JSON null and blank strings
 * read as null, and null is written as JSON null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class Int32NullableJsonConverter : BaseJsonConverter<int?>
    {
        protected override int? ParseString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            return int.Parse(value);
        }

        protected override int? ReadNumber(ref Utf8JsonReader reader)
        {
            // Fractions and values beyond Int32 make GetInt32 throw, and the base rethrows that as
            // a JsonException.
            return reader.GetInt32();
        }

        protected override void WriteValue(Utf8JsonWriter writer, int? value, JsonSerializerOptions options)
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

/*
 * Nullable long converter: numbers and numeric strings read as values, JSON null and blank strings
 * read as null, and null is written as JSON null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    [ExcludeFromCodeCoverage]
    public class Int64NullableJsonConverter : BaseJsonConverter<long?>
    {
        protected override long? ParseString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            return long.Parse(value);
        }

        protected override long? ReadNumber(ref Utf8JsonReader reader)
        {
            // GetInt64 throws for fractions or values beyond Int64, and the base rethrows that as
            // a JsonException naming the target type.
            return reader.GetInt64();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, long? value, JsonSerializerOptions options)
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

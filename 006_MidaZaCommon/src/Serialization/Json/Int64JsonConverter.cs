/*
 * Reads a long from a JSON number or a numeric string and writes it as a number. JSON null and
 * blank strings read as 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class Int64JsonConverter : BaseJsonConverter<long>
    {
        protected override long ParseString(string value)
        {
            // Parses with the current culture. Fractions or values beyond Int64 throw, and the
            // base wraps the error as a JsonException.
            return long.Parse(value);
        }

        protected override long ReadNumber(ref Utf8JsonReader reader)
        {
            return reader.GetInt64();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, long value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}

/*
 * Reads a short from a JSON number or a numeric string and writes it as a number. JSON null and
 * blank strings read as 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class Int16JsonConverter : BaseJsonConverter<short>
    {
        protected override short ParseString(string value)
        {
            return short.Parse(value);
        }

        protected override short ReadNumber(ref Utf8JsonReader reader)
        {
            // GetInt16 throws for fractions or values outside -32768 to 32767, and the base wraps
            // it as a JsonException.
            return reader.GetInt16();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, short value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}

/*
 * Reads an int from a JSON number or a numeric string and writes it as a number. JSON null and
 * blank strings read as 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class Int32JsonConverter : BaseJsonConverter<int>
    {
        protected override int ParseString(string value)
        {
            // "1.5" or "3000000000" throw, and the base rethrows them as a JsonException.
            return int.Parse(value);
        }

        protected override int ReadNumber(ref Utf8JsonReader reader)
        {
            return reader.GetInt32();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}

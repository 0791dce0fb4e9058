/*
 * Reads a byte from a JSON number or a numeric string and writes it as a number. Through the base
 * class, JSON null and blank strings read as 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class ByteJsonConverter : BaseJsonConverter<byte>
    {
        protected override byte ParseString(string value)
        {
            // Parses with the current culture. "256" or "-1" fail and reach the caller as a
            // JsonException from the base.
            return byte.Parse(value);
        }

        protected override byte ReadNumber(ref Utf8JsonReader reader)
        {
            return reader.GetByte();
        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, byte value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}

/*
 * Nullable counterpart of BooleanJsonConverter with the same true/false, number and string rules.
 * The difference is that a JSON null or a blank string reads as null instead of throwing or
 * turning false. Read is fully overridden, so exceptions skip the base class's wrapping.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{    
    [ExcludeFromCodeCoverage]
    public class BooleanNullableJsonConverter : BaseJsonConverter<bool?>
    {
        public override bool? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.Null:
                    return null;
                case JsonTokenType.Number:
                    return ReadNumber(ref reader);

                case JsonTokenType.String:
                    var stringValue = reader.GetString();
                    if (string.IsNullOrWhiteSpace(stringValue))
                    {
                        return null;
                    }

                    return ParseString(stringValue);
                default:
                    // Objects and arrays still throw.
                    throw new JsonException("Valor inválido para booleano.");
            }
        }

        protected override bool? ParseString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // Parsing ignores case, so "True" and "false" both work. Numeric strings then fall
            // back to the rule that only 1 is true, so "1" is true and "5" is false.
            if (bool.TryParse(value, out bool booleanValue))
                return booleanValue;

            if (int.TryParse(value, out var intValue))
                return intValue == TrueNumberValue;

            throw new JsonException($"Não foi possível converter '{value}' para boolean");

        }

        /// <summary>
        /// O valor '1' representa 'verdadeiro'.
        /// </summary>
        protected override bool? ReadNumber(ref Utf8JsonReader reader)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // Only exactly 1 is true. Non-integer or out-of-range numbers make GetInt32 throw.
                return reader.GetInt32() == TrueNumberValue;
            }

            throw new JsonException("Esperava token do tipo número para boolean");

        }

        [ExcludeFromCodeCoverage]
        protected override void WriteValue(Utf8JsonWriter writer, bool? value, JsonSerializerOptions options)
        {
            // Writes a JSON boolean, or JSON null for a missing value.
            if (value.HasValue)
            {
                writer.WriteBooleanValue(value.Value);
            }else
            {
                writer.WriteNullValue();
            }
            
        }

        private const int TrueNumberValue = 1;
    }
}

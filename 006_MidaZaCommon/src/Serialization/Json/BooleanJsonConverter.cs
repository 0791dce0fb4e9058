/*
 * Reads booleans from JSON true/false, from numbers and from strings, and writes them as JSON
 * literals. It overrides Read entirely, so the base class's null handling and exception wrapping
 * do not apply.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public class BooleanJsonConverter : BaseJsonConverter<bool>
    {
        /// <summary>
        /// A JSON null, object or array throws here rather than yielding false.
        /// </summary>
        public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.Number:
                    return ReadNumber(ref reader);
                case JsonTokenType.String:
                    var stringValue = reader.GetString();
                    return ParseString(stringValue);

                default:
                    throw new JsonException("Valor inválido para booleano.");
            }
        }

        /// <summary>
        /// A blank string gives false, and "true" or "FALSE" parse without regard to case. Numeric
        /// strings follow the number rule, so "1" is true and "0" or "7" are false. Anything else
        /// throws.
        /// </summary>
        protected override bool ParseString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default;
            }

            if (bool.TryParse(value, out bool booleanValue))
                return booleanValue;

            if (int.TryParse(value, out int intValue))
                return intValue == TrueNumberValue;

            throw new JsonException($"Não foi possível converter '{value}' para boolean");

        }

        /// <summary>
        /// O valor '1' representa 'verdadeiro'.
        /// </summary>
        protected override bool ReadNumber(ref Utf8JsonReader reader)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // GetInt32 throws for non-integers such as 1.5 or for values beyond Int32. Any
                // integer other than 1, for example 2, reads as false.
                int numberValue = reader.GetInt32();
                return numberValue == TrueNumberValue; // 0 = false e 1 = true
            }

            throw new JsonException("Esperava token do tipo número para boolean");

        }


        protected override void WriteValue(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
        {
            writer.WriteBooleanValue(value);
        }

        private const int TrueNumberValue = 1;
    }
}

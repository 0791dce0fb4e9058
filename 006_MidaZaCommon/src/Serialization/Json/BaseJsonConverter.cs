/*
 * Shared read and write rules for converters of a single value type. Numbers go to ReadNumber and
 * non-blank strings to ParseString, while JSON null and blank strings become default(T).
 * Subclasses supply those two hooks plus WriteValue.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MidaZa.Common.Serialization.Json
{
    public abstract class BaseJsonConverter<T> : JsonConverter<T>
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            try
            {
                if (reader.TokenType == JsonTokenType.Number)
                    return ReadNumber(ref reader);

                if (reader.TokenType == JsonTokenType.String)
                {
                    var stringValue = reader.GetString();
                    if (string.IsNullOrWhiteSpace(stringValue))
                        return default;

                    return ParseString(stringValue);
                }
                if (reader.TokenType == JsonTokenType.Null)
                    return default;                

                throw new JsonException($"Não foi possível converter o valor '{reader.GetString()}' para o tipo {typeof(T)}.");

            }catch(Exception e)
            {
                // Every failure is rethrown as a JsonException naming the target type, with the
                // original kept as the inner exception. This covers the throw just above and
                // anything the hooks throw.
                throw new JsonException("Erro ao tentar desserializar valor para o tipo " + typeof(T).Name + ": " + e.Message, e);

            }
        }

        protected abstract T ParseString(string value);

        protected abstract T ReadNumber(ref Utf8JsonReader reader);


        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // A null value is written as JSON null and never reaches WriteValue.
            if (value is null)                 
                writer.WriteNullValue();
            else
                WriteValue(writer, value, options);            
        }

        protected abstract void WriteValue(Utf8JsonWriter writer, T value, JsonSerializerOptions options);

    }
}

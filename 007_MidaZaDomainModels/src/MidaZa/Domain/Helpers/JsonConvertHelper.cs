/*
 * A thin static facade over Newtonsoft.Json's JsonConvert, so that serialization goes through one
 * place. The using aliases bind JsonConvert and JsonSerializerSettings to Newtonsoft rather than
 * to System.Text.Json.
 */
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;

namespace MidaZa.Domain.Helpers
{
    public static class JsonConvertHelper
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object Deserialize(string json, System.Type returnType)
        {
            return JsonConvert.DeserializeObject(json, returnType);
        }

        public static string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static string Serialize<T>(T value, Newtonsoft.Json.Formatting formatting)
        {
            return JsonConvert.SerializeObject(value, formatting);
        }

        public static string Serialize<T>(T value, Newtonsoft.Json.Formatting formatting, JsonSerializerSettings settings)
        {
            return JsonConvert.SerializeObject(value, formatting, settings);
        }

        public static string SerializeWithoutNullsAndCompact<T>(T value)
        {
            // Only null-valued members are dropped; default non-null values such as 0 or false are
            // still written.
            var settings = new JsonSerializerSettings
            {
                // Definido para ignorar atributos nullable. Assim ocorre uma redução do tamanho do payload enviado.
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
            };

            return JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.None, settings);
        }

        /// <summary>
        /// Returns false both when parsing throws and when the result equals the type's default.
        /// </summary>
        public static bool TryDeserializeObject<T>(string json, out T @object)
        {
            try
            {
                // A null json makes Newtonsoft throw ArgumentNullException, which is caught below
                // and turned into false.
                @object = JsonConvert.DeserializeObject<T>(json);
            }
            catch (System.Exception)
            {
                @object = default;
                return false;
            }

            // Valid JSON "null", or "0" for an int, therefore gives false even though parsing
            // succeeded; @object still holds that default value.
            return !System.Collections.Generic.EqualityComparer<T>.Default.Equals(@object, default);
        }
    }
}

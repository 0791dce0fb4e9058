/*
 * Holds the System.Text.Json options shared by Deserialize, a string extension, and the
 * single-argument Serialize. When writing, null properties are omitted and accented characters
 * stay unescaped. When reading, property names match case-insensitively. The two-argument
 * Serialize ignores these options.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Common.Helpers

{
    public static class JsonSerializerHelper
    {
        private static readonly JsonSerializerOptions Options = new()
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            PropertyNameCaseInsensitive = true
        };

        public static T Deserialize<T>(this string json)
        {
            // Malformed JSON throws JsonException, which HttpResponseHelper.TryParseProblem
            // catches.
            return JsonSerializer.Deserialize<T>(json, Options);
        }

        public static string Serialize<T>(T value)
        {
            return JsonSerializer.Serialize(value, Options);
        }

        public static string Serialize<T>(T value, JsonSerializerOptions settings)
        {
            return JsonSerializer.Serialize(value, settings);
        }
    }
}

/*
 * Deserializes JSON text into a class type, returning null for null, empty or whitespace input
 * without calling the parser.
 */
namespace MidaZa.Domain.Helpers
{
    public static class PayloadHelper
    {
        public static T JsonAs<T>(string value) where T : class
        {
            if (string.IsNullOrWhiteSpace(value)) return default;

            return JsonConvertHelper.Deserialize<T>(value);
        }
    }
}

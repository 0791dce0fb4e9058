/*
 * Maps HTTP status codes to messages; only 500 has an entry, and any other code gets a fixed
 * fallback message.
 */
using System.Collections.Immutable;

namespace Client.Infrastructure;

public static class ExceptionMessages
{
    private static readonly ImmutableDictionary<int, string> messages = ImmutableDictionary.CreateRange(
        [
        KeyValuePair.Create(500, "Erro interno inesperado. Verificar Log do Client.")
    ]);

    public static string GetMessageFromStatusCode(int statusCode)
    {
        // A missing key yields null from FirstOrDefault, which the ?? replaces.
        return messages.Where(x => x.Key == statusCode).Select(x => x.Value).FirstOrDefault() ?? "Código de erro inexistente";
    }
}

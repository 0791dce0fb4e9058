using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Client.Extensions;

public static class ServiceScopeFactoryExtensions
{
    /// <summary>
    /// Cria um scope temporario e retorna um ILogger do tipo informado.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="serviceScopeFactory"></param>
    /// <returns>ILogger</returns>
    public static ILogger<T> GetLogger<T>(this IServiceScopeFactory serviceScopeFactory)
    {
        // The scope and factory are disposed on return, yet the logger created from them is still
        // returned and used by the caller.
        using var scope = serviceScopeFactory.CreateScope();
        using var loggerFactory = scope.ServiceProvider.GetRequiredService<ILoggerFactory>();
        return loggerFactory.CreateLogger<T>();
    }
}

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
        // The logger factory is the container's singleton: only the scope is disposed here.
        using var scope = serviceScopeFactory.CreateScope();
        var loggerFactory = scope.ServiceProvider.GetRequiredService<ILoggerFactory>();
        return loggerFactory.CreateLogger<T>();
    }
}

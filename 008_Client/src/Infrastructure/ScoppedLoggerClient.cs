using MidaZa.Domain.Interfaces;

namespace Client.Infrastructure;

/// <summary>
/// IScoppedLoggerClient over the category logger of T: the message, then the member name and
/// state that LoggerExtension passes as arguments.
/// </summary>
public class ScoppedLoggerClient<T>(ILogger<T> logger) : IScoppedLoggerClient<T>
{
    public void LogError(Exception exception, string message, params object[] args)
        => logger.LogError(exception, "{Message} {Args}", message, string.Join(" | ", args));

    public void LogInformation(string message, params object[] args)
        => logger.LogInformation("{Message} {Args}", message, string.Join(" | ", args));

    public void LogTrace(string message, params object[] args)
        => logger.LogTrace("{Message} {Args}", message, string.Join(" | ", args));
}

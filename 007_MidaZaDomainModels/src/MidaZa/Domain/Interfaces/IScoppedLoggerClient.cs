using System;

namespace MidaZa.Domain.Interfaces
{
    /// <summary>
    /// The program's logger: a message template and its arguments, as in ILogger.
    /// </summary>
    public interface IScoppedLoggerClient
    {
        void LogError(Exception exception, string message, params object[] args);

        void LogInformation(string message, params object[] args);

        void LogTrace(string message, params object[] args);
    }

    /// <summary>
    /// The logger of the T category.
    /// </summary>
    public interface IScoppedLoggerClient<T> : IScoppedLoggerClient
    {
    }
}

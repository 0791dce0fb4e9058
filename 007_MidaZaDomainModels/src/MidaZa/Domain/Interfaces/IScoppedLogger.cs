using System;
using MidaZa.Domain.Models.Logger;

namespace MidaZa.Domain.Interfaces
{
    public interface IScoppedLogger
    {
        void LogError(Exception exception);

        void LogInformation(string message, EventLoggerData data);
    }

    /// <summary>
    /// The logger of the T category.
    /// </summary>
    public interface IScoppedLogger<T> : IScoppedLogger
    {
    }
}

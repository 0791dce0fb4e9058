/*
 * Implements ILoggerAdapter over an ILogger by passing every argument unchanged to the same-named
 * LogAs extension method on the wrapped logger. CallerMemberName fills memberName with the calling
 * method's name when the caller leaves it out, so entries name the code that called the adapter.
 * The generic overloads also forward a state object and the encryptData flag; what is done with
 * them is decided by the extension methods.
 */
using Client.Common.Interfaces;
using Client.Extensions;
using System.Runtime.CompilerServices;

namespace Client.Infrastructure;

public class LoggerDelegate : ILoggerAdapter
{
    private readonly ILogger _logger;

    public LoggerDelegate(ILogger logger)
    {
        _logger = logger;
    }

    public void LogAsDebug(string message, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsDebug(message, memberName);
    }

    public void LogAsDebug<TStateObject>(string message, TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsDebug(message, stateObject, encryptData, memberName);
    }

    /// <summary>
    /// When no message is given, "Erro inesperado" is logged alongside the exception.
    /// </summary>
    public void LogAsError(Exception exception, string message = "Erro inesperado", [CallerMemberName] string memberName = "")
    {
        _logger.LogAsError(exception, message, memberName);
    }

    public void LogAsError<TStateObject>(Exception exception, string message = "Erro inesperado", TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsError(exception, message, stateObject, encryptData, memberName);
    }

    public void LogAsInformation(string message, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsInformation(message, memberName);
    }

    public void LogAsInformation<TStateObject>(string message, TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsInformation(message, stateObject, encryptData, memberName);
    }

    public void LogAsTrace(string message, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsTrace(message, memberName);
    }

    public void LogAsTrace<TStateObject>(string message, TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "")
    {
        _logger.LogAsTrace(message, stateObject, encryptData, memberName);
    }
}

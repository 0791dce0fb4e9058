/*
 * Adapts IScoppedLoggerClient calls so callers can pass any state object. SerializeObject turns
 * the state into text: strings pass as they are, other objects become JSON, and the result goes
 * through EncodeToZIP when hasEncryptData is set. Each method then forwards the message, the
 * caller's member name and that text.
 */
using Client.Common.Helpers;
using MidaZa.Domain.Extensions;
using MidaZa.Domain.Interfaces;
using System.Runtime.CompilerServices;

namespace Client.Extensions;

public static class LoggerExtension
{
    /// <summary>
    /// A null state gives an empty string, so no serialization or encoding runs.
    /// </summary>
    private static string SerializeObject(object stateObject, bool hasEncryptData)
    {
        if (stateObject is null)
        {
            return string.Empty;
        }

        var returnState = stateObject is string
            ? stateObject.ToString()
            : JsonSerializerHelper.Serialize(stateObject);

        if (hasEncryptData)
        {
            returnState = returnState.EncodeToZIP();
        }

        return returnState;
    }

    /// <summary>
    /// The compiler fills memberName through CallerMemberName unless a value is passed explicitly.
    /// </summary>
    public static void LoggerError(
        this IScoppedLoggerClient logger,
        Exception exception,
        string message = null,
        [CallerMemberName] string memberName = "")
         => logger.LogError(exception, memberName, message);

    public static void LoggerInformation(
        this IScoppedLoggerClient logger,
        string message,
        object stateObject,
        bool hasEncryptData = false,
        [CallerMemberName] string memberName = "")
    {
        var returnState = SerializeObject(stateObject, hasEncryptData);
        logger.LogInformation(message, memberName, returnState);
    }

    public static void LoggerTrace(
        this IScoppedLoggerClient logger,
        string message,
        object stateObject,
        bool hasEncryptData = false,
        [CallerMemberName] string memberName = "")
    {
        var returnState = SerializeObject(stateObject, hasEncryptData);
        logger.LogTrace(message, memberName, returnState);
    }
}

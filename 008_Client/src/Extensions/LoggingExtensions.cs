/*
 * Adds LogAs* helpers on the Microsoft ILogger that attach the calling member and an optional
 * serialized state to each entry as Serilog LogContext properties. Every overload packs its
 * arguments into a LogEntry and goes through WriteLogEntry. WriteLogEntry checks the level, turns
 * the state into text with GenerateStatObjectValue and writes inside the pushed scopes.
 * InitializeContextId adds a ContextId that stays on entries until its handle is disposed.
 */
using Client.Common.Helpers;
using Microsoft.Extensions.Logging;
using MidaZa.Domain.Extensions;
using Serilog.Context;
using System.Runtime.CompilerServices;

namespace Client.Extensions;

public static class LoggingExtensions
{
    private static string GenerateStatObjectValue<TStateObject>(LogEntry<TStateObject> entry, ILogger logger)
    {
        try
        {
            // Equality with default means null for reference types. For value types, a real value
            // such as 0 or false also counts as absent, so LogAsDebug("x", 0) logs an empty state.
            if (Equals(entry.StateObject, default(TStateObject)))
            {
                return string.Empty;
            }

            string returnState = entry.StateObject is string
                ? entry.StateObject.ToString()
                : JsonSerializerHelper.Serialize(entry.StateObject);

            // Encoding runs on the final text, JSON included.
            if (entry.HasEncryptData)
            {
                returnState = returnState.EncodeToZIP();
            }

            return returnState;
        }
        catch (Exception ex)
        {
            // A state that cannot be serialized or encoded does not cost the entry. The failure
            // goes through the plain LogError call, which does not come back here, and this text
            // takes the state's place.
            var alternativeMessage = "unable to handle StateObject value";

            logger.LogError(ex, alternativeMessage);

            return alternativeMessage;
        }
    }

    private static void WriteLogEntry<TStateObject>(ILogger logger, LogLevel level, LogEntry<TStateObject> entry)
    {
        // Returning early spares disabled levels the cost of serialization.
        if (!logger.IsEnabled(level))
        {
            return;
        }

        var stateValue = GenerateStatObjectValue(entry, logger);

        // D4 pads the managed thread id to four digits, so thread 7 becomes 0007. The three
        // properties are removed in reverse order when their scopes end.
        using var _ = LogContext.PushProperty("NumeroThread", Environment.CurrentManagedThreadId.ToString("D4"));
        using (LogContext.PushProperty("CallerMemberName", entry.MemberName))
        using (LogContext.PushProperty("StateObject", stateValue))
        {
            // The message is passed as the template with no arguments, so any braces in it are
            // read as placeholders.
            logger.Log(level, entry.Failure, entry.Message);
        }
    }

    /// <summary>
    /// Format N gives 32 hex digits without hyphens. The property stays on entries in the same
    /// async flow until the caller disposes the returned handle.
    /// </summary>
    public static IDisposable InitializeContextId(this ILogger logger)
        => LogContext.PushProperty("ContextId", Guid.NewGuid().ToString("N"));

    public static void LogAsDebug(
        this ILogger logger,
        string message,
        [CallerMemberName] string memberName = "")
    {
        // With no state set, StateObject stays null and becomes an empty string.
        var entry = new LogEntry<string>
        {
            Message = message,
            MemberName = memberName
        };

        WriteLogEntry(logger, LogLevel.Debug, entry);
    }

    public static void LogAsDebug<TStateObject>(
     this ILogger logger,
     string message,
     TStateObject stateObject = default,
     bool encryptData = false,
     [CallerMemberName] string memberName = "")
    {
        var entry = new LogEntry<TStateObject>
        {
            Message = message,
            MemberName = memberName,
            StateObject = stateObject,
            HasEncryptData = encryptData
        };

        WriteLogEntry(logger, LogLevel.Debug, entry);
    }

    public static void LogAsError<TStateObject>(
        this ILogger logger,
        string message = "Erro inesperado",
        TStateObject stateObject = default,
        bool encryptData = false,
        [CallerMemberName] string memberName = "")
    {
        var entry = new LogEntry<TStateObject>
        {
            Message = message,
            MemberName = memberName,
            StateObject = stateObject,
            HasEncryptData = encryptData
        };

        WriteLogEntry(logger, LogLevel.Error, entry);
    }

    public static void LogAsError(
    this ILogger logger,
    Exception exception,
    string message = "Erro inesperado",
    [CallerMemberName] string memberName = "")
    {
        // Only Failure is added, so the exception reaches logger.Log while the state stays empty.
        var entry = new LogEntry<string> { Message = message, MemberName = memberName, Failure = exception };
        WriteLogEntry(logger, LogLevel.Error, entry);
    }

    public static void LogAsError<TStateObject>(
    this ILogger logger,
    Exception exeception,
    string message = "Erro inesperado",
    TStateObject stateObject = default,
    bool encryptData = false,
    [CallerMemberName] string memberName = "")
    {

        var entry = new LogEntry<TStateObject>
        {
            Message = message,
            MemberName = memberName,
            Failure = exeception,
            StateObject = stateObject,
            HasEncryptData = encryptData
        };

        WriteLogEntry(logger, LogLevel.Error, entry);
    }

    public static void LogAsInformation(
    this ILogger logger,
    string message,
    [CallerMemberName] string memberName = "")
    {

        var entry = new LogEntry<string>
        {
            Message = message,
            MemberName = memberName
        };

        WriteLogEntry(logger, LogLevel.Information, entry);
    }

    public static void LogAsInformation<TStateObject>(
        this ILogger logger,
        string message,
        TStateObject stateObject = default,
        bool encryptData = false,
        [CallerMemberName] string memberName = "")
    {
        var entry = new LogEntry<TStateObject>
        {
            Message = message,
            MemberName = memberName,
            StateObject = stateObject,
            HasEncryptData = encryptData
        };

        WriteLogEntry(logger, LogLevel.Information, entry);
    }

    public static void LogAsTrace(
        this ILogger logger,
        string message,
        [CallerMemberName] string memberName = "")
    {
        var entry = new LogEntry<string>
        {
            Message = message,
            MemberName = memberName
        };

        WriteLogEntry(logger, LogLevel.Trace, entry);
    }

    public static void LogAsTrace<TStateObject>(
     this ILogger logger,
     string message,
     TStateObject stateObject = default,
     bool encryptData = false,
     [CallerMemberName] string memberName = "")
    {
        var entry = new LogEntry<TStateObject>
        {
            Message = message,
            MemberName = memberName,
            StateObject = stateObject,
            HasEncryptData = encryptData
        };

        WriteLogEntry(logger, LogLevel.Trace, entry);
    }

    /// <summary>
    /// Members an overload does not set keep their defaults: Failure null, StateObject default and
    /// HasEncryptData false.
    /// </summary>
    private struct LogEntry<TStateObject>
    {
        public Exception Failure { get; set; }
        public bool HasEncryptData { get; set; }
        public string MemberName { get; set; }
        public string Message { get; set; }
        public TStateObject StateObject { get; set; }
    }
}

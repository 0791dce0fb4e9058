/*
 * Overloads that forward to the ILoggerAdapter methods with the older argument names and fixed
 * defaults. The state and member name are passed on as they are.
 */
using System.Runtime.CompilerServices;

namespace Client.Common.Interfaces
{
    /// <summary>
    /// The ILoggerAdapter calls written with the older argument names: passwordsValues for
    /// encryptData and metodo for memberName.
    /// </summary>
    public static class LoggerAdapterExtensions
    {
        /// <summary>
        /// When no name is given, the compiler fills memberName with the calling member's name.
        /// </summary>
        public static void LogAsInformation<TStateObject>(this ILoggerAdapter logger, string message, TStateObject stateObject = default, bool passwordsValues = false, [CallerMemberName] string memberName = "")
            => logger.LogAsInformation(message, stateObject, passwordsValues, memberName);

        /// <summary>
        /// The third argument is always false here.
        /// </summary>
        public static void LogAsInformation<TStateObject>(this ILoggerAdapter logger, string message, TStateObject stateObject, string metodo)
            => logger.LogAsInformation(message, stateObject, false, metodo);

        public static void LogAsError(this ILoggerAdapter logger, System.Exception exception, string message, string metodo)
            => logger.LogAsError(exception, message, metodo);

        /// <summary>
        /// Passes false for the flag between the state and the member name.
        /// </summary>
        public static void LogAsError<TStateObject>(this ILoggerAdapter logger, System.Exception exception, string message, TStateObject stateObject, string metodo)
            => logger.LogAsError(exception, message, stateObject, false, metodo);
    }
}

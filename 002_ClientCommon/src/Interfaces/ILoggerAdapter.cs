/*
 * Logging contract with four levels. Each level has a message-only form and a generic form that
 * attaches a state object and an encryptData flag. CallerMemberName fills memberName with the
 * calling method's name at compile time, so callers leave it out.
 */
using System.Runtime.CompilerServices;

namespace Client.Common.Interfaces
{
    public interface ILoggerAdapter
    {
        void LogAsDebug(string message, [CallerMemberName] string memberName = "");

        /// <summary>
        /// stateObject defaults to default(TStateObject) and encryptData to false.
        /// </summary>
        void LogAsDebug<TStateObject>(string message, TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "");

        /// <summary>
        /// Error forms take the exception first, and their message defaults to "Erro inesperado".
        /// </summary>
        void LogAsError(System.Exception exception, string message = "Erro inesperado", [CallerMemberName] string memberName = "");

        void LogAsError<TStateObject>(System.Exception exception, string message = "Erro inesperado", TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "");

        void LogAsInformation(string message, [CallerMemberName] string memberName = "");

        void LogAsInformation<TStateObject>(string message, TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "");

        void LogAsTrace(string message, [CallerMemberName] string memberName = "");

        void LogAsTrace<TStateObject>(string message, TStateObject stateObject = default, bool encryptData = false, [CallerMemberName] string memberName = "");
    }
}

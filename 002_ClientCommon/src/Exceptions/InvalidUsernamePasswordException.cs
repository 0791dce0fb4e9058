/*
 * Exception that carries only a caller-supplied message, with no additional state.
 */
using System;

namespace Client.Common.Exceptions
{
    public class InvalidUsernamePasswordException : Exception
    {
        public InvalidUsernamePasswordException(string message) : base(message)
        {
        }
    }
}

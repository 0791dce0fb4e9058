/*
 * Exception that carries only a caller-supplied message, with no additional state.
 */
using System;

namespace Client.Common.Exceptions
{
    public class InvalidPublicKeyException : Exception
    {
        public InvalidPublicKeyException(string message) : base(message)
        {
        }
    }
}

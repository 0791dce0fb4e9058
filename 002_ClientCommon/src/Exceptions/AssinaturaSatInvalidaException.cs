/*
 * Exception that carries only a caller-supplied message, with no extra state.
 */
using System;

namespace Client.Common.Exceptions
{
    public class AssinaturaSatInvalidaException : Exception
    {
        public AssinaturaSatInvalidaException(string message) : base(message)
        {
        }
    }
}

/*
 * A plain Exception subtype with no extra state, offering the three usual constructors: message
 * only, none, and message with an inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class InvalidUsernamePasswordException : Exception
    {
        public InvalidUsernamePasswordException(string message)
           : base(message)
        {
        }

        public InvalidUsernamePasswordException()
        {

        }
        public InvalidUsernamePasswordException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}

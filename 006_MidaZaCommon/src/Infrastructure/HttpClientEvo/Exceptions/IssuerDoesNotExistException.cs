/*
 * A plain Exception subtype with no added state, offering the usual three constructors: message,
 * none, and message with an inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Common.Infrastructure.HttpClientEvo.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class IssuerDoesNotExistException : Exception
    {
        public IssuerDoesNotExistException(string message)
           : base(message)
        {
        }

        public IssuerDoesNotExistException()
        {

        }
        public IssuerDoesNotExistException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}

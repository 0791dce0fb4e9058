/*
 * Exception built from a message only, with no inner exception.
 */
using System;

namespace MidaZa.Domain.Exceptions
{
    public class TokenValidationException : Exception
    {
        public TokenValidationException(string message) : base(message)
        {
        }
    }
}

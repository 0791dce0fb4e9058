/*
 * Exception that carries just a message and no inner exception.
 */
using System;

namespace MidaZa.Domain.Exceptions
{
    public class UnexpectedHttpResponseException : Exception
    {
        public UnexpectedHttpResponseException(string message) : base(message)
        {
        }
    }
}

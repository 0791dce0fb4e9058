/*
 * Exception that always takes both a message and the exception that caused it.
 */
using System;

namespace MidaZa.Domain.Exceptions
{
    public class LoadX509Certificate2Exception : Exception
    {
        public LoadX509Certificate2Exception(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

using System;

namespace MidaZa.Domain.Exceptions
{
    /// <summary>
    /// Raised when an authentication token is no longer accepted, so the caller can renew it.
    /// </summary>
    public class ExpiredTokenException : Exception
    {
        public ExpiredTokenException(string message) : base(message)
        {
        }
    }
}

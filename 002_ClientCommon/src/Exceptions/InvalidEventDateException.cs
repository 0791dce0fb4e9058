/*
 * Parameterless exception with no message or data; only its type signals the condition.
 */
using System;

namespace Client.Common.Exceptions
{
    public class InvalidEventDateException : Exception
    {
        public InvalidEventDateException()
        {
        }
    }
}

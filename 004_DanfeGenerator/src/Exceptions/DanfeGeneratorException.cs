/*
 * Exception type for this library, with the three usual constructors; each passes its arguments
 * unchanged to the matching base Exception constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DanfeGenerator.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class DanfeGeneratorException : Exception
    {
        public DanfeGeneratorException()
        {

        }

        public DanfeGeneratorException(string message) : base(message)
        {

        }

        public DanfeGeneratorException(string message, Exception exception) : base(message, exception)
        {

        }
    }
}

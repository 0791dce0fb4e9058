/*
 * Parameterless exception that carries no message; callers tell it apart only by its type.
 */
using System;
namespace Client.Common.Exceptions
{
    public class ParametrosCalculoTributarioNotFoundException : Exception
    {
        public ParametrosCalculoTributarioNotFoundException() { }
    }
}

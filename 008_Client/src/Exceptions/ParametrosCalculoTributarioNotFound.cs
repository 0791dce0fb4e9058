/*
 * A serializable exception type with no members of its own, whose constructors each pass their
 * arguments straight to the matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Client.Exceptions;

[Serializable]
public class ParametrosCalculoTributarioNotFound : Exception
{
    /// <summary>
    /// Rebuilds an instance from serialized data, letting the base class restore its state.
    /// </summary>
    protected ParametrosCalculoTributarioNotFound(SerializationInfo info, StreamingContext context) : base(info, context) { }

    public ParametrosCalculoTributarioNotFound()
    {
    }

    public ParametrosCalculoTributarioNotFound(string message) : base(message)
    {
    }

    public ParametrosCalculoTributarioNotFound(string message, Exception innerException) : base(message, innerException)
    {
    }
}

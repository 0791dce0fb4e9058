/*
 * Unit-like type. Each read of DoNothing creates a new instance rather than returning a shared
 * one.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Logger
{
    [ExcludeFromCodeCoverage]
    public class Nothing
    {
        public static Nothing DoNothing => new Nothing();
    }
}

/*
 * Holds a stored key for one CNPJ as a hash plus its salt, tied to a solution id, with an optional
 * timestamp.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Authentication.EmissorKey
{
    [ExcludeFromCodeCoverage]
    public class EmissorKeyEntity
    {
        public string Cnpj { get; set; }
        public string KeyHash { get; set; }
        public string Salt { get; set; }
        public int SolutionId { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
    }
}

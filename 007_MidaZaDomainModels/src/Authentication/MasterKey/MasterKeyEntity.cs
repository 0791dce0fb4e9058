/*
 * Holds a stored key as a hash with its salt, tied to a solution id, with an optional timestamp;
 * it carries no CNPJ.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Authentication.MasterKey
{
    [ExcludeFromCodeCoverage]
    public class MasterKeyEntity
    {
        public string KeyHash { get; set; }
        public string Salt { get; set; }
        public int SolutionId { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
    }
}

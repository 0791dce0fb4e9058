/*
 * Groups the JWT settings: the emitter, the lifetime in hours, the secret and the set of values
 * the token is valid in.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Authentication.Jwt
{
    [ExcludeFromCodeCoverage]
    public class JsonWebTokenSettings
    {
        public string Emitter { get; set; }

        public int ExpirationHours { get; set; }

        public string Secret { get; set; }

        public IEnumerable<string> ValidIn { get; set; }
    }
}

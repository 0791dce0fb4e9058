/*
 * Carries a token's expiry time, the address it came from and the user name, as plain settable
 * properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Authentication
{
    [ExcludeFromCodeCoverage]
    public class AuthenticationToken
    {
        public DateTime ExpirationDateTime { get; set; }

        public string SourceAddress { get; set; }

        public string UserName { get; set; }
    }
}

/*
 * Holds three string settings, Audience, Issuer and Key, as plain settable properties with no
 * validation or defaults.
 */
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models.Authentication
{
    [ExcludeFromCodeCoverage]
    public class AuthenticationConfig
    {
        public string Audience { get; set; }

        public string Issuer { get; set; }

        public string Key { get; set; }
    }
}

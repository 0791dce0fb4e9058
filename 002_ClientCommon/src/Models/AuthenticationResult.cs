/*
 * Integer-keyed string pair that HeaderAuthentication keeps in a list of authentication results.
 */
using System.Text.Json.Serialization;

namespace Client.Common.Models
{
    public class AuthenticationResult
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}

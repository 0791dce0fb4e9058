/*
 * Groups a list of AuthenticationResult pairs, a payload string and a public key. System.Text.Json
 * reads and writes PublicKey as "publicKey".
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Common.Models
{
    public class HeaderAuthentication
    {
        public List<AuthenticationResult> AuthenticateJsonResult { get; set; }

        public string AuthenticationPayload { get; set; }

        [JsonPropertyName("publicKey")]
        public string PublicKey { get; set; }
    }
}

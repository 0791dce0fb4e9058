/*
 * Builds an Authentication from an authentication response by extracting its headers with
 * GetHeaders for the given application id. It also exposes each header as its own one-entry
 * dictionary, so headers {A:1, B:2} become the list [{A:1}, {B:2}].
 */
using Client.VALNENEX;
using Client.Common.Extensions;

namespace Client.Infrastructure.Security
{
    public class Authentication
    {
        public static Authentication InitializeFromResponseJson(string authJsonResponse, string applicationId)
        {
            Authentication auth = new Authentication
            {
                AuthenticateJsonResult = [],
                AuthenticateRequestData = authJsonResponse.GetHeaders(applicationId)
            };
            foreach (KeyValuePair<string, string> headerData in auth.AuthenticateRequestData)
            {

                Dictionary<string, string> headers = new Dictionary<string, string>() { { headerData.Key, headerData.Value } };
                auth.AuthenticateJsonResult.Add(headers);
            }
            return auth;
        }
        public List<Dictionary<string, string>> AuthenticateJsonResult { get; set; }
        /// <summary>
        /// Only the factory method can set this, because the setter is private.
        /// </summary>
        public IDictionary<string, string> AuthenticateRequestData { get; private set; }
    }
}

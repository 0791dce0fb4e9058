/*
 * Turns an authentication JSON response into the header dictionary used by later requests. The
 * dictionary holds the caller's application id plus four values picked from AuthenticateJsonResult
 * by keys 1 to 4. Any failure, whether in deserializing or in finding a key, is rethrown as
 * InvalidOperationException.
 */
using Client.Common.Helpers;
using Client.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Common.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Keys map as 1 to CurrentCompany, 2 to AuthorizationToken, 3 to CurrentUser and 4 to
        /// AccessGroup. For example, entries {1:"A",2:"T",3:"U",4:"G"} yield those four headers
        /// plus Application.
        /// </summary>
        public static Dictionary<string, string> GetHeaders(this string response, string mideApplicationId)
        {
            try
            {
                var autenticate = JsonSerializerHelper.Deserialize<HeaderAuthentication>(response);

                // First() throws when no entry has the requested key, and a duplicated key takes
                // its first match.
                return new Dictionary<string, string>()
                {
                    { "Application", mideApplicationId },
                    {
                        "CurrentCompany",
                        autenticate.AuthenticateJsonResult.Where(f => f.Key == 1).Select(f => f.Value).First()
                    },
                    {
                        "AuthorizationToken",
                        autenticate.AuthenticateJsonResult.Where(f => f.Key == 2).Select(f => f.Value).First()
                    },
                    {
                        "CurrentUser",
                        autenticate.AuthenticateJsonResult.Where(f => f.Key == 3).Select(f => f.Value).First()
                    },
                    {
                        "AccessGroup",
                        autenticate.AuthenticateJsonResult.Where(f => f.Key == 4).Select(f => f.Value).First()
                    }
                };
            }
            catch (Exception e)
            {
                // Only the cause is reported; the response is not appended.
                throw new InvalidOperationException(e.Message, e);
            }
        }
    }
}

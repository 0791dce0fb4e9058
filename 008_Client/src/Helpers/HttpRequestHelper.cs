/*
 * Returns the caller's remote IP address as text. It returns an empty string when the request is
 * null or the connection counts as local.
 */
using Microsoft.AspNetCore.Http;
using System.Net;

namespace Client.Helpers
{
    public static class HttpRequestHelper
    {
        /// <summary>
        /// A connection counts as local in three cases: the remote address equals the local one,
        /// only the remote is known and it is loopback, or neither address is known. A null remote
        /// with a known local address does not count as local.
        /// </summary>
        private static bool IsLocal(HttpRequest req)
        {
            var connection = req.HttpContext.Connection;
            if (connection.RemoteIpAddress != null)
            {
                if (connection.LocalIpAddress != null)
                {
                    return connection.RemoteIpAddress.Equals(connection.LocalIpAddress);
                }
                else
                {
                    return IPAddress.IsLoopback(connection.RemoteIpAddress);
                }
            }

            return connection.RemoteIpAddress == null && connection.LocalIpAddress == null;

        }

        public static string GetIPAdress(HttpRequest context)
        {
            if (context is null)
            {
                return string.Empty;
            }
            var isLocal = IsLocal(context);
            // A loopback caller, or one whose address equals the server's, gets an empty string
            // instead of its address.
            var result = isLocal ?
               string.Empty :
               context.HttpContext.Connection.RemoteIpAddress.ToString();
            return result;
        }
    }
}
